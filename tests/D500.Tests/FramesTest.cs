using CommLibrary;
using D500._4;
using Xunit;

namespace D500.Tests
{
    public class FramesTest
    {
        [Fact]
        public void Smoke()
        {
            D500_4Data data = D500_4Data.shareData();
            Assert.Equal(36, data.m_ChanelEdit[0].m_eqEdit[0].eq_gainindex);
        }
    }
}
