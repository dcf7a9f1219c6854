/*
 * Checks that CPropertyConverter turns colours, floats and ints into text and back unchanged, and
 * that text it cannot read comes back as zeros.
 */
using UnityEngine;
using Xunit;

public class PropertyConverterTests
{
    [Fact]
    public void ValuesGoToTextAndBack()
    {
        Color c = CPropertyConverter.convertStringToColor(CPropertyConverter.convertColorToString(new Color(0.25f, 0.5f, 0.75f, 1f)));
        // These components are exact in binary, so equality needs no tolerance.
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, new[] { c.r, c.g, c.b, c.a });
        Assert.Equal(2.5f, CPropertyConverter.convertStringToFloat(CPropertyConverter.convertFloatToString(2.5f)));
        Assert.Equal(-42, CPropertyConverter.convertStringToInt(CPropertyConverter.convertIntToString(-42)));
    }

    [Fact]
    public void ColourTextWithAnotherCountOfPartsIsAllZero()
    {
        // The double space makes a count of parts other than four, which reads back as all zero.
        Color c = CPropertyConverter.convertStringToColor("0.5 0.5  0.5 1");
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { c.r, c.g, c.b, c.a });
        Assert.Equal(0f, CPropertyConverter.convertStringToFloat("not a number"));
    }
}
