/*
 * Checks the game's helper components and the kCommon and kSupport utilities against the engine's
 * scene, clock, GUI record and preference store. Each test gets a fresh instance, and its
 * constructor clears the scene and saved preferences and sets a 768 by 1280 portrait screen.
 * Components are configured by writing their private fields through reflection. The text parsers
 * are run again under a comma-decimal culture to show that their results do not follow the current
 * locale.
 */
using System;
using System.Globalization;
using System.Reflection;
using BabilonTower;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests {
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one. Tests that
    /// need another screen size overwrite these values afterwards.
    /// </summary>
    public ComponentTests() {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Screen.width = 768;
        Screen.height = 1280;
    }

    /// <summary>
    /// Writes a private instance field by name. A misspelled name makes GetField return null, and
    /// the call then throws NullReferenceException, which fails the test.
    /// </summary>
    static void Set(object target, string field, object value) {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Runs check as on a device whose locale writes decimals with a comma.</summary>
    static void InCommaLocale(Action check) {
        CultureInfo saved = CultureInfo.CurrentCulture;
        // The clone is of the invariant culture, so everything except the two separators matches
        // it.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try {
            check();
        } finally {
            // Restoring in finally keeps a failed assertion from leaving the comma culture in
            // place for the next test.
            CultureInfo.CurrentCulture = saved;
        }
    }

    [Fact]
    public void CoinAnimationTurnsHalfARoundEachSecond() {
        GameObject coin = new GameObject("SpecialItem");
        coin.AddComponent<CoinAnimation>();
        // Thirty frames of 1/60 s make 0.5 s and give 90 degrees. One further 0.5 s frame reaches
        // 180, so the turn depends on elapsed time, not on frame count.
        for (int i = 0; i < 30; i++) {
            Host.Frame(1 / 60f);
        }
        Assert.Equal(90, coin.transform.eulerAngles.y, 2);
        Host.Frame(0.5f);
        Assert.Equal(180, coin.transform.eulerAngles.y, 2);
    }

    [Theory]
    [InlineData(1536, 2560, 476, 528)]
    [InlineData(1280, 768, 238, 264)]
    public void RotationTextureIsScaledToTheScreenAndSwingsAboutTheCentre(int width, int height, float w, float h) {
        Screen.width = width;
        Screen.height = height;
        // At 1536 by 2560, twice the default width, the image is 476 by 528. At 1280 by 768 it is
        // 238 by 264. In both cases it is centred and pivots on the screen centre.
        kRotationAnimationTexture spinner = new GameObject("GameOver").AddComponent<kRotationAnimationTexture>();
        Set(spinner, "_filename", "Games/Images/c1");
        Set(spinner, "_duration", 0.5f);
        Set(spinner, "_maxAngle", 20f);
        // With a 0.5 s duration and a 20 degree maximum, the angle reads 40 after 0.25 s and 35
        // after 0.5 s. It reads 40 again at 0.75 s as it swings back.
        Host.Frame(0.25f);
        GUIDraw first = Assert.Single(GUI.drawn);
        Assert.Equal("c1", first.texture.name);
        Assert.Equal(new Rect((width - w) / 2, (height - h) / 2, w, h), first.rect);
        Assert.Equal(new Vector2(width / 2, height / 2), first.pivot);
        Assert.Equal(45 - 5, first.angle, 3);
        Host.Frame(0.25f);
        Assert.Equal(45 - 10, GUI.drawn[0].angle, 3);
        // Past the duration the direction flips and the image swings back.
        Host.Frame(0.25f);
        Assert.Equal(45 - 5, GUI.drawn[0].angle, 3);
    }

    [Fact]
    public void RotationTextureWithoutAFileDrawsNothing() {
        kRotationAnimationTexture spinner = new GameObject("Empty").AddComponent<kRotationAnimationTexture>();
        Set(spinner, "_filename", "");
        Host.Frame(0.1f);
        Assert.Empty(GUI.drawn);
    }

    [Fact]
    public void LayoutStringsBecomePositionsSizesFramesAndColours() {
        // Each component is multiplied by the scale, so 10,20 at scale 2 gives 20,40.
        Assert.Equal(new Vector2(20, 40), kCommon.convertPosistion("10,20", 2));
        kSize size = kCommon.convertSize("3,4", 2);
        Assert.Equal(new[] { 6f, 8f }, new[] { size.width, size.height });
        // x, y, width and height are scaled first, then the offset is added to x and y. So 1,2 at
        // scale 2 plus 10,5 gives 12,9, with a size of 20 by 8.
        Assert.Equal(new Rect(12, 9, 20, 8), kCommon.convertFrame("1,2,10,4", 2, new Vector2(10, 5)));
        Assert.Equal(new Rect(800, 600, 1600, 1200), kCommon.convertFrame("400,300,800,600", 2, Vector2.zero));
        // Pixels become screen fractions with y flipped. For example, 384,960 on 768 by 1280 gives
        // 384/768 = 0.5 and 1 - 960/1280 = 0.25.
        Assert.Equal(new Vector3(0, 1, 0), kCommon.convertGUIPosition(0, 0));
        Assert.Equal(new Vector3(0.5f, 0.25f, 0), kCommon.convertGUIPosition(384, 960));
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), kCommon.convertColor("0.1,0.2,0.3,0.4"));
        InCommaLocale(() => Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), kCommon.convertColor("0.1,0.2,0.3,0.4")));
    }

    [Fact]
    public void StarTakesTheScreenSize() {
        Screen.width = 800;
        Screen.height = 600;
        // On an 800 by 600 screen, * and x give the full width and height unscaled even at scale
        // 3. The frame's x and y still double, to 2,4.
        kSize size = kCommon.convertSize("*,x", 3);
        Assert.Equal(new[] { 800f, 600f }, new[] { size.width, size.height });
        Assert.Equal(new Rect(2, 4, 800, 600), kCommon.convertFrame("1,2,*,*", 2, Vector2.zero));
        // The given origin is kept and the size grows. Origin -10,5 on 800 by 600 gives 820 by
        // 610.
        Assert.Equal(new Rect(-10, 5, 820, 610), kCommon.fullScreen(new Vector2(-10, 5)));
    }

    [Fact]
    public void MalformedLayoutStringsAreRefusedOrGiveAnEmptyFrame() {
        // A three-part frame yields an empty Rect rather than throwing. Wrong part counts for
        // position or size throw ArgumentException, and a three-part colour throws
        // IndexOutOfRangeException.
        Assert.Equal(new Rect(), kCommon.convertFrame("1,2,3"));
        Assert.Throws<ArgumentException>(() => kCommon.convertPosistion("10"));
        Assert.Throws<ArgumentException>(() => kCommon.convertSize("1,2,3"));
        Assert.Throws<IndexOutOfRangeException>(() => kCommon.convertColor("1,1,1"));
    }

    [Fact]
    public void HighlightIsADarkerCopyOnEveryMipLevel() {
        // A 4 by 4 texture has three mip levels, 4, 2 and 1 pixels wide. Each level is filled so
        // the result can be checked level by level.
        Texture2D input = new Texture2D(4, 4);
        Assert.Equal(3, input.mipmapCount);
        for (int level = 0; level < 3; level++) {
            Color[] pixels = input.GetPixels(level);
            for (int i = 0; i < pixels.Length; i++) {
                pixels[i] = new Color(0.5f, 0.6f, 0.7f, 0.8f);
            }
            input.SetPixels(pixels, level);
        }
        Texture2D result = kCommon.createHighlight(input);
        // Red, green and blue each drop by 50/255 while alpha is unchanged. The input keeps its
        // 0.5 red, so the highlight is a separate texture.
        float step = 50f / 255f;
        for (int level = 0; level < 3; level++) {
            Color c = result.GetPixels(level)[0];
            Assert.Equal(new[] { 0.5f - step, 0.6f - step, 0.7f - step, 0.8f }, new[] { c.r, c.g, c.b, c.a });
        }
        Assert.Equal(0.5f, input.GetPixels(0)[0].r);
    }

    [Fact]
    public void ScoresAndGemsAreStoredAndTheBestOnlyRises() {
        // Preferences were cleared in the constructor, so the best score starts at 0. Saving 80
        // after 120 leaves the best at 120, and gems accumulate: 3 - 1 = 2.
        Assert.Equal(0, kCommon.getBestScore());
        kCommon.saveScore(120);
        kCommon.saveBestScore(120);
        kCommon.saveScore(80);
        kCommon.saveBestScore(80);
        Assert.Equal(80, kCommon.getScore());
        Assert.Equal(120, kCommon.getBestScore());
        kCommon.addGem(3);
        kCommon.addGem(-1);
        Assert.Equal(2, kCommon.getGem());
    }

    [Fact]
    public void SecondsPrintAsTimeAndBytesDecodeAsUtf8() {
        // 3725 s is 1 h 2 min 5 s. Hours are not capped at two digits, so 360610 s prints as
        // 100:10:10.
        Assert.Equal("01:02:05", kCommon.ConvertIntToTime(3725));
        Assert.Equal("00:00:00", kCommon.ConvertIntToTime(0));
        Assert.Equal("100:10:10", kCommon.ConvertIntToTime(360610));
        // The input holds the two UTF-8 bytes of é as separate characters, and these decode to a
        // single character.
        Assert.Equal("caf\u00e9", kCommon.DecodeFromUtf8("caf\u00c3\u00a9"));
    }

    [Fact]
    public void VectorsRoundTripThroughText() {
        Vector3 v = kSupport.StringToVector3("1.5,-2,3");
        Assert.Equal(new Vector3(1.5f, -2, 3), v);
        Assert.Equal("1.5,-2,3", kSupport.Vector3ToString(v));
        // Writing a vector and reading it back under a comma culture gives the same vector, so
        // both directions use dots.
        InCommaLocale(() => Assert.Equal(v, kSupport.StringToVector3(kSupport.Vector3ToString(v))));
        // A fourth component is ignored, but fewer than three components throws
        // IndexOutOfRangeException.
        Assert.Equal(new Vector3(1, 2, 3), kSupport.StringToVector3("1,2,3,4"));
        Assert.Throws<IndexOutOfRangeException>(() => kSupport.StringToVector3("1,2"));
    }
}
