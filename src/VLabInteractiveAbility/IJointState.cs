/*
 * Reports the detector and detected object ids of a joint state.
 */
namespace VLabInteractiveAbility
{
    public interface IJointState
    {
        int GetDetectorId();
        int GetDetectedId();
    }
}
