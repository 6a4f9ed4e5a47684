/*
 * Pairs a cutscene visibility rule with a level number, so an object can be shown or hidden per
 * cutscene.
 */
namespace ALSATO
{
    public enum CineVisibilityType
    {
        ShowInAllCine = 0,
        ShowOnlyInIntro = 1,
        ShowOnlyInOutro = 2,
        HideInAllCine = 3,
    }

    [System.Serializable]
    public struct CineVisibility
    {
        public CineVisibilityType when;
        public int levelNumber;
    }
}
