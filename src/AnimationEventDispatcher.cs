using UnityEngine;
using LansaLix;
using static LansaLix.AudioSystem.State;
using UnityTime = LansaLix.ReplaySystem.UnityTime;

[RequireComponent(typeof(Animator))]
public class AnimationEventDispatcher : MonoBehaviour
{
    public Signal<FootstepSoundType> OnFootstepEvent = new ();

    /// <summary>
    /// Bit mask 1 &lt;&lt; 11: the ground ray only hits colliders on layer 11.
    /// </summary>
    private const int audioLayerMask = 2048;
    
    /// <summary>
    /// The ray starts 2 units above the pivot and is 5 long, so it reaches 3 below the pivot.
    /// </summary>
    private Vector3 startPos = new (0, 2f);
    private RaycastHit[] hitResults = new RaycastHit[1];
    private ApplicationBinding appBinding;
    private IAudioRequest audioSystemRequest;
    private float lastStepTime = 0.0f;

    public void Start()
    {
#pragma warning disable CS0618
        appBinding = gameObject.FindApplicationBinding(true);
#pragma warning restore CS0618
        if (appBinding != null)
        {
            // The audio request is set only once the app is bound; until then footsteps use None
            // and one-shots are dropped.
            appBinding.NotifyWhenAppBound(() =>
            {
                audioSystemRequest = appBinding.AudioRequest();
            });
        }
    }

    public void OnDestroy()
    {
        audioSystemRequest = null;
        appBinding = null;
        OnFootstepEvent.RemoveAllListeners();
    }

    public void Footstep()
    {
        float time = UnityTime.Time.time;
        // Events closer than 0.05 s collapse into one step, e.g. at 1.00 and 1.03 only the first
        // sounds.
        if(time - lastStepTime < 0.05f)
            return;

        lastStepTime = time;
        
        FootstepSoundType footstepSoundType = audioSystemRequest != null ? 
            (FootstepSoundType)audioSystemRequest.GetDefaultFootstepSoundType() : FootstepSoundType.None;
        FootstepSound footstepSound;
        // A FootstepSound on the hit object overrides the default; the one-slot buffer keeps a
        // single hit.
        if(Physics.RaycastNonAlloc(transform.position + startPos, Vector3.down, hitResults, 5.0f, audioLayerMask) > 0 &&
           hitResults[0].transform.TryGetComponent<FootstepSound>(out footstepSound))
        {
            footstepSoundType = footstepSound.footstepSoundType;
        }
        
        // Listeners take over completely; direct playback happens only when nobody is subscribed.
        if (OnFootstepEvent.Count > 0)
        {
            OnFootstepEvent.Dispatch(footstepSoundType);
        }
        else
        {
            audioSystemRequest?.PlayFootstepSound(footstepSoundType, transform.position);
        }
    }

    public void PlayAudioOneShot(string EventName)
    {
        audioSystemRequest?.PlayOneShot(EventName, transform.position);
    }

    public void AbilityImpact()
    {
        
    }
    
    public void AbilityCancelable() {
        
    }

    public void AbilityTranslateBegin() {
        
    }

    public void AbilityTranslateEnd() {
        
    }
}
