/*
 * Checks ToolKit and MiscUtils helpers: slip text splitting, image scaling and parsing of the cash
 * drawer kick code. It also checks the internet check, which passes only when the host named by
 * Internet__CheckHost accepts a connection.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Sockets;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Utils;
using Xunit;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>The server's helpers: text, images, the cash drawer code and the internet check.</summary>
    public class UtilsTests
    {
        [Fact]
        public void Slip_text_helpers_count_line_breaks_and_split_a_name_into_its_ascii_and_other_parts()
        {
            // A \n and a \r\n each count as one break, so three lines give 2.
            Assert.Equal(2, ToolKit.LinesCount("NOTE: no\nonion\r\nplease"));
            Assert.Equal(0, ToolKit.LinesCount(null));
            // The ASCII part drops the trailing space left where the Chinese part was cut out.
            Assert.Equal("Fried Rice", ToolKit.ASCIIString("Fried Rice 炒饭"));
            Assert.Equal("炒饭", ToolKit.NonASCIIString("Fried Rice 炒饭"));
            Assert.Matches("^[0-9]{4}$", ToolKit.RandomNumberGenerator(4));
            Assert.Equal("/sign/abc.png", URI.Signature("abc"));
        }

        [Fact]
        public void A_thumbnail_keeps_the_proportions_with_its_longer_side_at_the_size_given()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var image = new Bitmap(600, 300))
                image.Save(path, ImageFormat.Png);

            // Scaling 600 by 300 so that the longer side is 150 uses a factor of 0.25, hence 150
            // by 75.
            var bytes = new ThumbnailCreator().CreateThumbnailBytes(150, path, Format.Png);

            using var thumbnail = Image.FromStream(new MemoryStream(bytes));
            Assert.Equal(new Size(150, 75), thumbnail.Size);
            Assert.Equal(ImageFormat.Png, thumbnail.RawFormat);

            // Fitting 540 by 100 into 270 by 86 takes the smaller factor, 0.5 against 0.86, which
            // gives 270 by 50.
            using var signature = ToolKit.ScaleImage(new Bitmap(540, 100), 270, 86);
            Assert.Equal(new Size(270, 50), signature.Size);
            File.Delete(path);
        }

        [Fact]
        public void The_cash_drawer_code_is_read_from_decimal_bytes_with_esc_p_as_default()
        {
            Assert.Equal(new byte[] { 27, 112, 1, 50, 250 }, MiscUtils.ProcessCashDrawerKickCode("27,112,1,50,250"));
            // An empty code falls back to the default ESC p sequence.
            Assert.Equal(new byte[] { 27, 112, 0, 25, 250 }, MiscUtils.ProcessCashDrawerKickCode(""));
        }

        [Fact]
        public void The_internet_is_reachable_only_at_the_host_the_setting_names()
        {
            Environment.SetEnvironmentVariable("Internet__CheckHost", null);
            // With no check host set, the check reports no internet.
            Assert.False(MiscUtils.Internet());

            // A listener on a free loopback port gives the check a host that accepts connections.
            var host = new TcpListener(IPAddress.Loopback, 0);
            host.Start();
            try
            {
                Environment.SetEnvironmentVariable("Internet__CheckHost", $"127.0.0.1:{((IPEndPoint)host.LocalEndpoint).Port}");
                Assert.True(ToolKit.Internet());
            }
            finally
            {
                Environment.SetEnvironmentVariable("Internet__CheckHost", null);
                host.Stop();
            }
        }
    }
}
