/*
 * Index arithmetic for samples that are interlaced with a fixed gain.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public static class Interlace
    {
        public static int PredicateCompleteAlignment(RetrievalSetting retrieval)
        {
            int gain = retrieval.SampleIndexGain;
            int alignment = retrieval.SampleAlignment;
            // For example, gain 3 and alignment 4 give 4 + 2 × 3 = 10. Gain 1 returns alignment
            // unchanged.
            return alignment + (gain - 1) * (alignment - 1);
        }

        public static int PredicateDirectionalOffset(bool forward, RetrievalSetting retrieval)
        {
            int offset = retrieval.SampleIndexOffset;
            int gain = retrieval.SampleIndexGain;
            // Backward mirrors the offset within the gain. Gain 3 with offset 1 gives 2, and
            // offset 0 gives 0. A gain of zero makes the modulo throw DivideByZeroException.
            return forward ? offset : (gain - offset) % gain;
        }

        public static int Index(int offset, int gain, int index)
        {
            // For example, offset 2, gain 3 and index 4 give 14.
            return offset + gain * index;
        }

        public static int Index(int alignment, int offset, int gain, int index)
        {
            return alignment + offset + gain * index;
        }
    }
}
