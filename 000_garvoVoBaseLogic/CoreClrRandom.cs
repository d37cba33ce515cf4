using System;

namespace garvoVo.BaseLogic
{
    /// <summary>
    /// The seeded generator every game draws from: the subtractive algorithm of the legacy seeded
    /// System.Random, written out so that it gives the same draws on every platform and so that
    /// its state is public and survives a JSON round trip (a game saved mid-way plays on
    /// identically).
    /// </summary>
    [Serializable]
    public class CoreClrRandom
    {
        private const int MBIG = int.MaxValue;
        private const int MSEED = 161803398;

        public int[] SeedArray { get; set; }

        public int Inext { get; set; }

        public int Inextp { get; set; }

        public CoreClrRandom(int seed)
        {
            SeedArray = new int[56];
            int subtraction = (seed == int.MinValue) ? int.MaxValue : Math.Abs(seed);
            int mj = MSEED - subtraction;
            SeedArray[55] = mj;
            int mk = 1;
            for (int i = 1; i < 55; i++)
            {
                int ii = (21 * i) % 55;
                SeedArray[ii] = mk;
                mk = mj - mk;
                if (mk < 0) mk += MBIG;
                mj = SeedArray[ii];
            }
            for (int k = 1; k < 5; k++)
            {
                for (int i = 1; i < 56; i++)
                {
                    SeedArray[i] -= SeedArray[1 + (i + 30) % 55];
                    if (SeedArray[i] < 0) SeedArray[i] += MBIG;
                }
            }
            Inext = 0;
            Inextp = 21;
        }

        private int InternalSample()
        {
            int locINext = Inext + 1;
            int locINextp = Inextp + 1;
            if (locINext >= 56) locINext = 1;
            if (locINextp >= 56) locINextp = 1;
            int retVal = SeedArray[locINext] - SeedArray[locINextp];
            if (retVal == MBIG) retVal--;
            if (retVal < 0) retVal += MBIG;
            SeedArray[locINext] = retVal;
            Inext = locINext;
            Inextp = locINextp;
            return retVal;
        }

        public int Next()
        {
            return InternalSample();
        }

        public int Next(int maxValue)
        {
            if (maxValue < 0)
                throw new ArgumentOutOfRangeException(nameof(maxValue));
            return (int)(NextDouble() * maxValue);
        }

        public double NextDouble()
        {
            return InternalSample() * (1.0 / MBIG);
        }
    }
}
