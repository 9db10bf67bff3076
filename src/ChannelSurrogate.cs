namespace Agilent.B1500.Test.Methods.TracerTest
{
}
