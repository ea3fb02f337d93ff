/*
 * Checks WeightedPicker's draw rules with fixed seeds. A positive weight shuts out zero and
 * negative ones, and a pool with no positive weight falls back to a uniform draw. An empty or null
 * pool, or a count of zero or less, gives null or nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RollOfTheScout;
using Xunit;

public class WeightedPickerTests
{
    [Fact]
    public void Pick_NeverDrawsZeroOrNegativeWeights_WhileAnyWeightIsPositive()
    {
        UnityEngine.Random.InitState(1);
        var pool = new List<WeightedItem> { new WeightedItem("A", 0), new WeightedItem("B", -3), new WeightedItem("C", 2) };

        // All 200 draws are C, so A at 0 and B at -3 never come up while C has weight 2.
        Assert.All(Enumerable.Range(0, 200).Select(_ => WeightedPicker.Pick(pool)), name => Assert.Equal("C", name));
    }

    [Fact]
    public void Pick_DrawsUniformlyFromAll_WhenNoWeightIsPositive()
    {
        UnityEngine.Random.InitState(2);
        var pool = new List<WeightedItem> { new WeightedItem("A", 0), new WeightedItem("B", -1) };

        var drawn = Enumerable.Range(0, 400).Select(_ => WeightedPicker.Pick(pool)).ToList();

        // A uniform split of 400 draws gives about 200 each; the range 150 to 250 leaves room for
        // chance.
        Assert.InRange(drawn.Count(n => n == "A"), 150, 250);
        Assert.InRange(drawn.Count(n => n == "B"), 150, 250);
    }

    [Fact]
    public void EmptyPool_AndPickManyCount()
    {
        var one = new List<WeightedItem> { new WeightedItem("A", 1) };

        Assert.Null(WeightedPicker.Pick(new List<WeightedItem>()));
        Assert.Null(WeightedPicker.Pick(null));
        Assert.Empty(WeightedPicker.PickMany(new List<WeightedItem>(), 3));
        Assert.Equal(new[] { "A", "A", "A" }, WeightedPicker.PickMany(one, 3));
        Assert.Empty(WeightedPicker.PickMany(one, 0));
        Assert.Empty(WeightedPicker.PickMany(one, -2));
    }
}
