/*
 * Reports the detector and detected ids, in the same shape as IJointState.
 */
namespace VLabInteractiveAbility
{
    public interface IJointedState
    {
        int GetDetectorId();
        int GetDetectedId();
    }
}
