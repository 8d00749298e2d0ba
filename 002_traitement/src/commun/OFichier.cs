/*
 * Declares OFichier, an internal class with no fields or methods.
 */
namespace commun
{
    class OFichier
    {
    }
}
