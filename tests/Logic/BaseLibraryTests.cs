/*
 * Checks that CoreClrRandom reproduces System.Random's seeded Next, Next(max) and NextDouble
 * draws. The seed int.MinValue has no positive absolute value.
 */
using System;
using garvoVo.BaseLogic;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Logic
{
    public class BaseLibraryTests
    {
        [Theory]
        [InlineData(46800000)]
        [InlineData(int.MinValue)]
        public void CoreClrRandom_gives_the_legacy_seeded_draws_and_its_state_survives_json(int seed)
        {
            var legacy = new Random(seed);
            var ours = new CoreClrRandom(seed);
            for (int i = 0; i < 3000; i++)
            {
                Assert.Equal(legacy.Next(), ours.Next());
                Assert.Equal(legacy.Next(i % 17), ours.Next(i % 17));
                Assert.Equal(legacy.NextDouble(), ours.NextDouble());
            }
            // The copy restored from mid-stream JSON must continue the same sequence.
            var restored = JsonConvert.DeserializeObject<CoreClrRandom>(JsonConvert.SerializeObject(ours));
            for (int i = 0; i < 100; i++)
                Assert.Equal(ours.Next(1000), restored.Next(1000));
            // A negative maximum must throw, as System.Random does.
            Assert.Throws<ArgumentOutOfRangeException>(() => ours.Next(-1));
        }
    }
}
