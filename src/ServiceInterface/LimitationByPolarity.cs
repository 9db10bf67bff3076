/*
 * Values an IPolarityFilter takes: None, or one polarity, Positive or Negative.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public enum LimitationByPolarity
    {
        None,
        Positive,
        Negative
    }
}
