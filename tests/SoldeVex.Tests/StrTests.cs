using SoldeVex.Utilities;
using Xunit;

namespace SoldeVex.Tests
{
  public class StrTests
  {
    [Fact]
    public void ToDoubleIsCultureIndependent()
    {
      // The dot is read as the decimal separator whatever the current culture uses.
      Assert.Equal(0.999, Str.ToDouble("0.999"));
    }
  }
}
