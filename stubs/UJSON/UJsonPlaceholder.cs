// Stand-in for the UJSON library: the code only imports the namespace (`using UJSON;`) and uses none
// of its types, so this one empty type just makes the namespace exist.
namespace UJSON
{
    public static class UJsonPlaceholder
    {
    }
}
