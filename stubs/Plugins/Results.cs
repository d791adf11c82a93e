// Stand-in for the `results` namespace, which a script imports without using anything from it.
namespace results
{
    internal class Placeholder
    {
    }
}
