/*
 * Reward kinds; the only kind defined is Score.
 */
namespace ALSATO
{
    public enum RewardType
    {
        Score
    }
}
