/*
 * Checks the Util maths and text helpers against fixed inputs and outputs, including the clamping
 * and tie cases.
 */
using UnityEngine;
using Xunit;

public class UtilTests {
	[Fact]
	public void MathsHelpersClampStepBlendEaseAndPickTheLargest() {
		Assert.Equal(3, Util.clamp(5, 0, 3));
		Assert.Equal(0, Util.clamp(-1, 0, 3));
		Assert.Equal(0.5f, Util.clampf(0.7f, 0f, 0.5f));
		Assert.Equal(2.5f, Util.blend(2f, 4f, 0.25f));
		Assert.Equal(new Vector2(1, 3), Util.blend(new Vector2(0, 2), new Vector2(4, 6), 0.25f));
		// step moves the first value toward the second by at most the third, stopping on the
		// target: 9 toward 10 gives 10, and 10 toward 0 gives 7.
		Assert.Equal(3, Util.step(0, 10, 3));
		Assert.Equal(10, Util.step(9, 10, 3));
		Assert.Equal(7, Util.step(10, 0, 3));
		Assert.Equal(-0.5f, Util.stepf(0f, -0.5f, 1f));
		// At 0.5 the two eases give 0.875 and 0.125, which add up to 1.
		Assert.Equal(0.875f, Util.easeFastToSlow(0.5f));
		Assert.Equal(0.125f, Util.easeSlowToFast(0.5f));
		// largest returns the index of the largest argument, and ties go to the earliest: 3 and 3
		// give 1, and four 2s give 0.
		Assert.Equal(1, Util.largest(1, 3, 3, 0));
		Assert.Equal(3, Util.largest(0, 0, 0, 1));
		Assert.Equal(0, Util.largest(2, 2, 2, 2));
	}

	[Fact]
	public void TextHelpersStripExtensionsCommentsAndSpacesAndFindWords() {
		// Only the last extension is removed, and a name that starts with its only dot is kept
		// whole.
		Assert.Equal("a.b", Util.removeFileExtension("a.b.png"));
		Assert.Equal(".hidden", Util.removeFileExtension(".hidden"));
		Assert.Equal("plain", Util.removeFileExtension("plain"));
		// trimComments drops the trailing comment and the surrounding spaces.
		Assert.Equal("x = 1", Util.trimComments("  x = 1 // one"));
		Assert.Equal("y", Util.trimComments(" y "));
		Assert.Equal("a b c", Util.condenseSpaces("  a   b c "));
		// The word search ignores case and matches inside longer words.
		Assert.True(Util.containsWord("Concatenate", "CAT"));
		Assert.False(Util.containsWord("dog", "cat"));
	}
}
