/*
 * Checks that XY.Posun moves by the given step in a direction (with y growing downward), returns
 * null beyond the given bounds, and leaves the original point unchanged.
 */
using Projekt.Třídy;
using Xunit;

namespace Projekt.Tests
{
    public class XYTests
    {
        [Fact]
        public void PosunSměremAMimoMeze()
        {
            XY xy = new XY(2, 3);

            Assert.Equal(new XY(4, 1), xy.Posun(XY.Směr.VpravoNahoru, 2));
            Assert.Equal(new XY(1, 4), xy.Posun(XY.Směr.VlevoDolů, 1, 0, 0, 3, 4));
            Assert.Null(xy.Posun(XY.Směr.Vlevo, 3, 0));
            Assert.Null(xy.Posun(XY.Směr.Dolů, 1, 0, 0, 3, 3));
            Assert.Equal(new XY(2, 3), xy);
        }
    }
}
