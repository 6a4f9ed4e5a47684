namespace ALSATO
{
    /// <summary>
    /// Game hooks: start, end with a quick-action deadline, each new gesture, and a gesture prefab
    /// looked up by type.
    /// </summary>
    public interface ISimpleGameDataProvider
    {
        void OnStartGame();
        void OnEndGame(int quickActionDeadLine);
        void OnNewGesture(int index, BaseGesture gesture);
        BaseGesture GetPrefab(GestureType paramGestureType);
    }
}
