/*
 * Loads the shipped zombie-wave and buff data and checks their shape: every wave has at least one
 * pack, and the first buff level holds the expected hard and middle entries.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests
{
    [Fact]
    public void ShippedWavesAndBuffLayoutsLoad()
    {
        var waves = ZombieWaveContainer.Load("Data/ZombieWaves").configs;
        Assert.NotEmpty(waves);
        Assert.All(waves, w => Assert.NotEmpty(w.zombiePacks));
        Assert.True(waves[0].zombiePacks[0].delay > 0);

        var level = BuffContainer.Load("Data/Buffs").configs[0];
        Assert.Equal("Bomb", level.typeBuffsHard[0].typeBuff[0].buff);
        Assert.Equal(2, level.typeBuffsMiddle[0].typeBuff.Count);
    }
}
