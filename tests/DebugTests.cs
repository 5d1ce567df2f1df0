/*
 * Draws one frame after setting the background to (10, 200, 30) and saves the three captures,
 * expecting every pixel to be that colour. A second XDebug is expected to throw because the shared
 * game already made one.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using StbImageSharp;
using Xunit;

namespace Xploit.Tests
{
    /// <summary>Of 002's XDebug and of 003's, with the XPostProcessor that both compile.</summary>
    public class DebugTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void EveryPassAndScreenshotIsClearedToTheBackgroundColorAndASecondXDebugThrows()
        {
            string name = Path.Combine(Path.GetTempPath(), "xploit-" + Guid.NewGuid());

            XBase.BackgroundColor = new Color(10, 200, 30);
            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0));
            game.Debug.SaveScreenShots(name);

            foreach (string capture in new[] { "_FINAL.png", "_DEPTHLIGHT.png", "_SHADOW.png" })
            {
                // Reading without alpha lets Distinct over a uniform image's bytes give exactly
                // 10, 200, 30, in that order.
                byte[] pixels = ImageResult.FromMemory(File.ReadAllBytes(name + capture), ColorComponents.RedGreenBlue).Data;
                Assert.Equal(new byte[] { 10, 200, 30 }, pixels.Distinct());
                File.Delete(name + capture);
            }
            Assert.Throws<Exception>(() => new XDebug());
        }
    }
}
