/*
 * Internal enumeration with three members, which take the default values zero through two.
 */
namespace TargetLibrary.Import
{
    enum ESolidInkNum
    {
        InkOne,
        InkTwo,
        InkThree,
    }
}
