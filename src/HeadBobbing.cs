/*
 * Moves and tilts the head in a rhythm while the grounded player walks, and plays alternating
 * footstep sounds in time with it. Each frame Update builds a key from the pose name, plus "_Run"
 * when running, and looks it up in BobbingStages. When a stage matches, Update advances the
 * MovementBobbing enumerator by hand, and that enumerator pulls values from the Move and Slope
 * enumerators. When no stage matches, the need_reset flags are set and reset eases the position
 * and tilt back to rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// One bobbing profile. Its key is compared with the built key, e.g. "Crouch_Run", and its curves
/// are sampled over 0..1 of period and scaled by their amplitudes.
/// </summary>
[Serializable]
public class BobbingStructure
{
    public string key;
    public CharacterPose pose;
    public bool running;
    public float period;
    public float vertical_amplitude;
    public AnimationCurve vertical;
    public float slope_amplitude;
    public AnimationCurve slope;
}

public class HeadBobbing : MonoBehaviour
{
    [HideInInspector]
    public List<BobbingStructure> BobbingStages = new List<BobbingStructure>();

    private float BobbingDelta;
    private float BobbingPeriod;

    private IEnumerator _movementBobbingEnum;
    private BobbingStructure current_state;
    private float animation_time = 0f;
    private MoveController controller;
    private Transform _transform;
    private bool need_reset = false, need_reset_slope = false;
    private float maxChangeVerticalValue = 0.01f;

    void Start()
    {
        controller = Player.Instance.Controller;
        _movementBobbingEnum = MovementBobbing();
        _transform = transform;
    }

    void Update()
    {
        if(Player.Instance.Dead) // disable on death
        {
            // StopAllCoroutines only stops pending PlayStep calls; the bobbing enumerator is not a
            // Unity coroutine, so disabling the component is what halts it.
            StopAllCoroutines();
            enabled = false;
            return;
        }

        // Bobbing needs horizontal speed above 0.1 on x or z plus ground contact; vertical speed
        // is ignored.
        if(Mathf.Abs(controller._body.velocity.x) > 0.1f || Mathf.Abs(controller._body.velocity.z) > 0.1f)
        {
            if(controller.isGrounded)
            {
                string key = controller.Pose.ToString();
                if(controller.Running)
                    key += "_Run";

                // The lookup runs only when the key changes, e.g. Stand to Stand_Run; an unmatched
                // key leaves current_state null, which triggers a reset.
                if(current_state == null)
                    current_state = BobbingStages.Find(x => x.key == key);
                else if(current_state.key != key)
                {
                    current_state = BobbingStages.Find(x => x.key == key);
                }

                if(current_state != null)
                    _movementBobbingEnum.MoveNext();
                else need_reset = true;
            }
            else
                need_reset = true;
        }
        else
            need_reset = true;

        reset();
    }

    IEnumerator MovementBobbing()
    {
        // Iterator bodies start on the first MoveNext, so the rest position is captured on the
        // first bobbing frame and kept from then on.
        Vector3 startposition = _transform.localPosition;
        IEnumerator<float> move = Move(), slope = Slope();

        while(true)
        {
            move.MoveNext();
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, (startposition + new Vector3(0, move.Current, 0)), 0.5f);

            // A slope curve with fewer than two keys means this stage has no tilt, so reset eases
            // any existing tilt back to zero.
            if(current_state.slope.keys.Length > 1)
            {
                slope.MoveNext();
                float angle_start = _transform.localEulerAngles.z;
                // localEulerAngles returns 0..360; mapping values above 180 to negative ones (350
                // becomes -10) lets the Lerp take the short way and the clamp act evenly on both
                // sides.
                if(angle_start > 180f) angle_start -= 360f;
                float angle_target = slope.Current;
                if(angle_target > 180f) angle_target -= 360f;

                angle_target = Mathf.Clamp(angle_target, -controller.SlopeLimit, controller.SlopeLimit);

                _transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(angle_start, angle_target, 0.5f));
            }
            else need_reset_slope = true;
            yield return null;
        }
    }

    IEnumerator<float> Move()
    {
        bool left = false;
        float position = 0f;
        bool direction_up = false;
        while(true)
        {
            // Only Move advances animation_time, once a frame; Slope reads the same time.
            if(animation_time > current_state.period) animation_time -= current_state.period;
            // The curve is sampled at normalized time, e.g. period 0.5 and time 0.2 sample at 0.4,
            // then scaled by vertical_amplitude.
            position = current_state.vertical.Evaluate(animation_time / current_state.period) * current_state.vertical_amplitude;
            animation_time += Time.smoothDeltaTime;

            // A step sounds when the target turns upward after falling, which gives one step per
            // trough of the curve, alternating feet.
            if(!direction_up)
            {
                if(position > _transform.localPosition.y)
                {
                    direction_up = true;
                    play_step_sound(left);
                    left = !left;
                }
            }
            else if(position < _transform.localPosition.y)
            {
                direction_up = false;
            }

            yield return position;
        }
    }

    IEnumerator<float> Slope()
    {
        float slope = 0f;
        while(true)
        {
            slope = current_state.slope.Evaluate(animation_time / current_state.period) * current_state.slope_amplitude;

            yield return slope;
        }
    }

    void play_step_sound(bool left)
    {
        AudioClip AC;
        AudioSource AS;

        if(left)
        {
            AC = SoundManager.LoadFromGroup(controller.LeftStepPrefix + "_" + current_state.key);
            AS = Player.Instance.LeftStepAS;
        }
        else
        {
            AC = SoundManager.LoadFromGroup(controller.RightStepPrefix + "_" + current_state.key);
            AS = Player.Instance.RightStepAS;
        }

        StartCoroutine(PlayStep(AC, AS));
    }

    void reset()
    {
        if(need_reset)
        {
            reset_position();
            reset_slope();
            // Restarting animation_time makes the next bobbing begin at the start of the curve.
            animation_time = 0f;
            need_reset = need_reset_slope = false;
        }
        else if(need_reset_slope)
        {
            reset_slope();
            need_reset_slope = false;
        }
    }

    void reset_slope()
    {
        float angle = _transform.localEulerAngles.z;
        if(angle > 180f) angle -= 360f;
        // Each call removes 20% of the tilt and snaps to zero below 0.1 degrees, e.g. 10 becomes
        // 8, then 6.4.
        float reset = Mathf.Lerp(angle, 0f, 0.2f);
        if(Mathf.Abs(reset) < 0.1f) reset = 0f;

        _transform.localEulerAngles = new Vector3(0, 0, reset);
    }

    void reset_position()
    {
        Vector3 reset = Vector3.Lerp(_transform.localPosition, Vector3.zero, 0.2f);
        // Position snaps to zero once its squared length is under 0.1, i.e. within about 0.32
        // units.
        if(reset.sqrMagnitude < 0.1f) reset = Vector3.zero;

        _transform.localPosition = reset;
    }

    IEnumerator PlayStep(AudioClip AC, AudioSource AS)
    {
        // Volume is randomized between 80% and 100% of the scaled step volume, and pitch within
        // ±10%, so repeated steps vary.
        float volume = UnityEngine.Random.Range(SoundManager.GetVolumeNonScreamerSFX() * Player.Instance.StepVolume * 0.8f
                , SoundManager.GetVolumeNonScreamerSFX() * Player.Instance.StepVolume);

        float pitch = UnityEngine.Random.Range(0.9f, 1.1f);

        SoundManager.PlaySFX(AC, AS, volume, false, pitch);
        yield return 0;
    }
}
