/*
 * Names nine cache kinds, implicitly valued 0 through 8 in declared order, so SingleTop is the
 * default.
 */
namespace CyriRo 
{
    public enum CacheType
    {
        SingleTop,
        MultiTop,
        MultiOneBottom,
        MultiBottom,
        MultiMiddle,
        MultiMiddleNotContainingThis,
        OneName,
        OneNameFull,
        ValueOne
    }
}
