/*
 * Checks scale rules that need no device: Weight conversion, addition, cross-unit comparison and
 * display text, and how SicsScale.ReadAnswer sorts answers into weights, acknowledgments and
 * errors.
 */
using Seagull.Scales.Configuration;
using Xunit;
using Units = Seagull.Scales.Configuration.Weight.WeightUnits;

public class ScaleRulesTests
{
    [Fact]
    public void WeightsConvertAddAndCompareAcrossUnits()
    {
        Assert.Equal(1000, Weight.Convert(new Weight(1, Units.Kilograms), Units.Grams).Value, 6);
        Assert.Equal(16, Weight.Convert(new Weight(1, Units.Pounds), Units.Ounces).Value, 6);
        // A sum keeps the left operand's units: 1 lb plus 16 oz gives 2 lb.
        Weight sum = new Weight(1, Units.Pounds) + new Weight(16, Units.Ounces);
        Assert.Equal(Units.Pounds, sum.Units);
        Assert.Equal(2, sum.Value, 6);
        sum.Add(null);
        Assert.Equal(2, sum.Value, 6);
        // 1 kg is about 2.205 lb, so it lies between 2 and 2.3 lb.
        Assert.True(new Weight(1, Units.Kilograms) > new Weight(2, Units.Pounds));
        Assert.True(new Weight(1, Units.Kilograms) < new Weight(2.3, Units.Pounds));
        Assert.True(new Weight(16, Units.Ounces) >= new Weight(1, Units.Pounds));
        Assert.True(new Weight(16, Units.Ounces) <= new Weight(1, Units.Pounds));
        // The third argument sets the decimals, and the fourth adds the unit symbol.
        Assert.Equal("1.50 lb", Weight.GetDisplayedWeight(1.5, Units.Pounds, 2, true));
        Assert.Equal("1.5", Weight.GetDisplayedWeight(1.5, Units.Kilograms, 1, false));
    }

    [Fact]
    public void SicsAnswersReadAsWeightsAcknowledgmentsOrErrors()
    {
        var sics = new SicsScale();
        Weight weight;
        bool stable;
        Assert.True(sics.ReadAnswer("S S     2.50 kg", out weight, out stable));
        Assert.True(stable);
        Assert.Equal(2.5, weight.Value);
        Assert.Equal(Units.Kilograms, weight.Units);
        Assert.True(sics.ReadAnswer("S D    -0.25 lb", out weight, out stable));
        Assert.False(stable);
        Assert.Equal(-0.25, weight.Value);
        // An A status with no value counts as success but yields no weight.
        Assert.True(sics.ReadAnswer("TAC A", out weight, out stable));
        Assert.Null(weight);
        // ES fails for having a single part; the others carry a status other than S, D or A.
        foreach (string error in new[] { "ES", "S I", "S +", "T I" })
        {
            Assert.False(sics.ReadAnswer(error, out weight, out stable));
            Assert.Null(weight);
        }
    }
}
