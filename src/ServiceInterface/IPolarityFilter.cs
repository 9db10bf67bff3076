/*
 * Holds a read-write LimitationByPolarity: None, Positive or Negative.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface IPolarityFilter
    {
        LimitationByPolarity LimitationByPolarity { get; set; }
    }
}
