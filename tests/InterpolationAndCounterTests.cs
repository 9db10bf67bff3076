/*
 * Tests for linear interpolation over sampled curves, its rounding of x to a sample index, and the
 * finite and infinite counters. The Samples helper places points 2 units apart in x, starting at
 * 0, with the given y values.
 */
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class InterpolationAndCounterTests
    {
        private static IList<Sample<IQualifiedDouble, IQualifiedDouble>> Samples(params double[] ys)
        {
            List<Sample<IQualifiedDouble, IQualifiedDouble>> samples = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
            for (int i = 0; i < ys.Length; i++) samples.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(new FullScaleQualifiedDouble(i * 2.0), new FullScaleQualifiedDouble(ys[i])));
            return samples;
        }

        [Fact]
        public void InterpolatesInsideTheSamplesAndGivesNaNOutside()
        {
            IList<Sample<IQualifiedDouble, IQualifiedDouble>> samples = Samples(0, 10, 30);

            // 1.0 lies halfway between (0, 0) and (2, 10), giving 5; 3.5 lies three quarters of
            // the way from (2, 10) to (4, 30), giving 10 + 0.75 * 20 = 25.
            Assert.Equal(5.0, LinearInterpolation.Interpolate(1.0, samples).Value, 9);
            Assert.Equal(25.0, LinearInterpolation.Interpolate(3.5, samples).Value, 9);
            // Outside the sampled span 0..4, and with a single sample, the result is NaN.
            Assert.True(double.IsNaN(LinearInterpolation.Interpolate(-0.1, samples).Value));
            Assert.True(double.IsNaN(LinearInterpolation.Interpolate(4.1, samples).Value));
            Assert.True(double.IsNaN(LinearInterpolation.Interpolate(1.0, Samples(7)).Value));
            // Round divides x by the step and rounds to an index: 6.0 / 2.0 = 3 is past the last
            // index 2, so NaN; 2.9 / 2.0 = 1.45 rounds to index 1, giving 10.
            Assert.True(double.IsNaN(LinearInterpolation.Round(6.0, 2.0, samples).Value));
            Assert.Equal(10.0, LinearInterpolation.Round(2.9, 2.0, samples).Value);
        }

        [Fact]
        public void ATieRoundsUpward()
        {
            // 1.5 is a tie and goes up to 2; likewise 3.0 / 2.0 = 1.5 picks index 2, giving 20.
            Assert.Equal(2, LinearInterpolation.Divide(1.5, 1.0));
            Assert.Equal(1, LinearInterpolation.Divide(1.4, 1.0));
            Assert.Equal(20.0, LinearInterpolation.Round(3.0, 2.0, Samples(0, 10, 20)).Value);
        }

        [Fact]
        public void AFiniteCounterCompletesAtItsLimitAndAClonesStartsAgain()
        {
            // A limit of 2 completes on the second Count and stays completed after more calls; a
            // clone is not completed, and a negative limit is completed at once.
            ICounter counter = new FiniteCounter(2);
            Assert.False(counter.Completed);
            Assert.False(counter.Count().Completed);
            Assert.True(counter.Count().Completed);
            Assert.True(counter.Count().Completed);
            Assert.False(((ICounter)counter.Clone()).Completed);
            Assert.True(((ICounter)new FiniteCounter(-3)).Completed);
        }

        [Fact]
        public void AnInfiniteCounterNeverCompletes()
        {
            ICounter counter = new InfiniteCounter();
            // After 1000 counts neither the counter nor its clone is completed.
            for (int i = 0; i < 1000; i++) counter.Count();
            Assert.False(counter.Completed);
            Assert.False(((ICounter)counter.Clone()).Completed);
        }
    }
}
