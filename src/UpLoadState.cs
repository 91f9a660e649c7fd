/*
 * Names three upload outcomes, valued 0, 1 and 2 in declared order.
 */
namespace CyriRo
{
    public enum UpLoadState
    {
        Success,
        Defeat,
        NotUp
    }
}
