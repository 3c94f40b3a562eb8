/*
 * Declares an empty MathTypes class in SoldeVex.Mathematics.
 */
namespace SoldeVex.Mathematics
{
  public class MathTypes
  {

  }
}
