using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Flamingo.Common.MessageProcessing;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Flamingo.Common.Settings;
using Flamingo.Droid;
using Flamingo.Droid.Platform;
using Xunit;

namespace Flamingo.Tests
{
    [Collection("server")]
    public class DroidPartsTests
    {
        [Fact]
        public void EncryptionRoundTripsSeveralBlocksOnlyWithItsOwnKey()
        {
            using var app = new TestApp();
            var settings = app.Resolve<AppSettings>();
            var provider = new MessageEncryptionProviderAndroid(settings);
            var keys = provider.CreateKeyPair();
            settings.PrivateCryptographicKey = keys.Item2;
            var text = string.Concat(Enumerable.Repeat("Привет, flamingo! ", 10));

            var encrypted = provider.Encrypt(keys.Item1, text);

            var blocks = (Encoding.UTF8.GetByteCount(text) + MessageEncryptionProvider.MAX_MESSAGE_SIZE - 1) / MessageEncryptionProvider.MAX_MESSAGE_SIZE;
            Assert.Equal(3, blocks);
            Assert.Equal(blocks * MessageEncryptionProvider.ENCRYPTED_BLOCK_SIZE, Convert.FromBase64String(encrypted).Length);
            Assert.Equal(text, provider.Decrypt(encrypted));
            string other;
            try { other = provider.Decrypt(provider.Encrypt(provider.CreateKeyPair().Item1, text)); }
            catch (CryptographicException) { other = null; }
            Assert.NotEqual(text, other);
        }

        [Fact]
        public void CustomViewsMeasureAsTheirNamesSay()
        {
            var square = new SquareRelativeLayout((Context)null);
            square.Measure(View.MeasureSpec.MakeMeasureSpec(400, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(900, MeasureSpecMode.AtMost));
            Assert.Equal((400, 400), (square.MeasuredWidth, square.MeasuredHeight));

            // A PNG header of a 200x100 image: the image keeps that ratio at any width, rounding up.
            var png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
            png[19] = 200;
            png[23] = 100;
            var image = new ProportionalImageView(null, null);
            image.SetImageBitmap(BitmapFactory.DecodeByteArray(png, 0, png.Length));
            image.Measure(View.MeasureSpec.MakeMeasureSpec(301, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            Assert.Equal((301, 151), (image.MeasuredWidth, image.MeasuredHeight));
        }
    }
}
