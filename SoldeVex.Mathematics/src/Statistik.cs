/*
 * Declares Statistik, an empty class with only a parameterless constructor.
 */
namespace SoldeVex.Mathematics
{
    public class Statistik
    {
        public Statistik()
        { }
    }
}
