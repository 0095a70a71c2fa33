/*
 * Moves a first-person rigidbody character. Update refreshes the headroom check, reads the pose
 * hotkey and look input, then refreshes the ground state. FixedUpdate turns move input into
 * clamped accelerations. Player.Instance flags gate each step: control for hotkeys, sight for
 * looking, move for movement. Looking pitches VerticalCameraRotation and yaws the body transform,
 * and SlopeCameraRotation carries roll. Pose changes run as coroutines that resize the capsule
 * over several frames; the newest change stops any older one.
 */
using UnityEngine;
using System.Collections;

public class MoveController : MonoBehaviour
{
    #region Параметры
    #region Prefixs
    [Header("    Prefixs")]
    public string JumpPrefix = "Jump_";
    public string LandingPrefix = "Landing_";
    public string LeftStepPrefix = "LeftStep_";
    public string RightStepPrefix = "RightStep_";
    #endregion

    #region Slope

    public float SlopeLimit = 45f;

    #endregion

    #region Speed

    [Range(-1f, 100f)]
    [Header("    Charge")]
    public float RunCharge = 100f;
    public float DeltaRunCharge = 0.5f;
    public float CroachDeltaChargeMultiplier = 1.2f;
    public float CrawlDeltaChargeMultiplier = 1.5f;
    [Range(-1f, 100f)]
    [HideInInspector]
    public float MinRunCharge = 25f;
    [Range(-1f, 100f)]
    [HideInInspector]
    public float MaxRunCharge = 100f;

    [Header("    Speed")]

    public float WalkSpeed = 10.0f;
    public float RunSpeedMultiplier = 2f;
    public float CrouchSpeedMultiplier = 0.5f;
    public float CrawlSpeedMultiplier = 0.75f;

    [HideInInspector]
    public float Speed = 0f;

    /// <summary>
    /// Largest velocity change per physics step that horizontal_move requests, applied to X and Z
    /// separately.
    /// </summary>
    public float maxVelocityChange = 5f;

    public LayerMask JumpCheckMask;
    /// <summary>
    /// A target upward speed rather than a force: Jump tops the current vertical speed up to this
    /// value.
    /// </summary>
    public float JumpImpulse = 10.0f;

    #endregion

    #region Локальный мир

    [HideInInspector]
    public bool InvertYMouse = false;

    [Header("    References")]

    public Transform VerticalCameraRotation;
    public Transform SlopeCameraRotation;

    [Header("    Height")]
    public float HeadOffset = 0.2f;
    public float WalkBodySize = 4.5f;
    [Range(0f, 1f)]
    public float CrouchBodySizeMultiplier = 0.5f;
    [Range(0f, 1f)]
    public float CrawlBodySizeMultiplier = 0.2f;

    #endregion

    #region Персонаж

    [Header("    Base")]
    public const float MinSens = 0.1f;
    public const float MaxSens = 1f;
    [Range(0f, 1f)]
    public float Sensitivity = 0.5f;
    [Range(0f, 2f)]
    public float YSensitivity = 1f;
    public float ViewAngle = 90f;

    [Header("    MoveState")]
    public CharacterPose Pose = CharacterPose.Stand;
    public bool Running = false;
    public bool Jumping = false;
    private float RunStartTime = 0f;

    #endregion
    #endregion

    #region Ссылки

    [HideInInspector]
    public Rigidbody _body;
    [HideInInspector]
    public CapsuleCollider _collider;
    [HideInInspector]
    public Transform _transform;
    private RaycastHit? _ground;
    private Vector3 prev_mouse_position;
    [Header("    Landing")]
    public bool isGrounded = true;
    public bool CanMoveUp = true;
    public float JumpCheckDistance = 0.25f;

    #endregion

    // Use this for initialization
    void Start()
    {
        Speed = WalkSpeed;
        prev_mouse_position = UnityEngine.Input.mousePosition;
    }

    #region Update

    void Update()
    {
        // The headroom check runs first so that StandUp, reached through Hotkeys, sees this
        // frame's CanMoveUp. Landing runs last.
        CheckCanMoveUp();
        Input();
        Landing();
    }

    #region Input

    void FixedUpdate()
    {
        // Movement is applied here so that forces land once per physics step.
        if (Player.Instance.move)
        {
            MovePlayerInput();
        }
    }

    float CrouchTime = 0.25f;
    float CrawlTime = 0.3f;

    float LandingTime = 0.25f;

    void Input()
    {
        if (Player.Instance.control)
        {
            Hotkeys();
        }

        if (Player.Instance.sight)
        {
            SightMoveInput();
        }
    }

    #endregion

    #endregion

    #region Transfrom

    public float rotationY
    {
        get
        {
            // eulerAngles reports 0 to 360, so a slight upward pitch reads near 360; folding makes
            // the value signed.
            float angle = VerticalCameraRotation.localRotation.eulerAngles.x;
            if (angle > 180) //Особенность компонентов
                angle -= 360f;

            return angle;
        }
    }

    public float rotationX
    {
        get
        {
            float angle = _transform.localRotation.eulerAngles.y;
            if (angle > 180) //Особенность компонентов
                angle -= 360f;

            return angle;
        }
    }
    public float rotationZ
    {
        get
        {
            float angle = SlopeCameraRotation.localRotation.eulerAngles.z;
            if (angle > 180) //Особенность компонентов
                angle -= 360f;

            return angle;
        }
    }

    public void SetSlopeRotation(float angle)
    {
        // Example: with SlopeLimit 45, a request of 60 rolls to 45, while -10 passes unchanged.
        angle = Mathf.Clamp(angle, -SlopeLimit, SlopeLimit);
        SlopeCameraRotation.localEulerAngles = new Vector3(0f, 0f, angle);
    }

    #endregion

    #region Движение

    private void SightMoveInput()
    {
        Sight(TouchInput.SightX, TouchInput.SightY);
    }

    private void Sight(float sight_x, float sight_y)
    {
        Vector3 angle = VerticalCameraRotation.localRotation.eulerAngles;

        angle.x -= InvertYMouse ? -Sensitivity * YSensitivity * sight_y : Sensitivity * YSensitivity * sight_y;
        // Example: current 350, sight_y 4, Sensitivity 0.5 and YSensitivity 1 give 350 - 2 = 348,
        // folded to -12, which is inside ±90.
        if (angle.x < -180f)
            angle.x += 360f;
        if (angle.x > 180f)
            angle.x -= 360f;
 
        angle.x = Mathf.Clamp(angle.x, -ViewAngle, ViewAngle);
        // Rotate takes a delta, so target minus current is passed. With the numbers above that is
        // -362 on X, the same as turning by -2.
        VerticalCameraRotation.Rotate(angle - VerticalCameraRotation.localRotation.eulerAngles);

        // Yaw goes onto the body, so horizontal_move, which converts input through the body
        // transform, moves along the look heading.
        _transform.localRotation = Quaternion.Euler(_transform.localEulerAngles + new Vector3(0f, Sensitivity * sight_x, 0f));
    }

    private void Hotkeys()
    {
        // For non-hunters, Space toggles between crouching and standing, and from Crawl it
        // crouches.
        if (!GameManager.Instance.PlayerIsHunter && UnityEngine.Input.GetKeyDown(KeyCode.Space))
        {
            if (Pose != CharacterPose.Crouch)
                Crouch();
            else
                StandUp();
        }
    }

    public void Jump()
    {
        if (!Jumping && CanMoveUp)
            if (_body.velocity.y < JumpImpulse)
            {
                Jumping = true;
                // With ForceMode.Impulse the velocity change is impulse over mass, so vertical
                // speed ends at JumpImpulse. Rising at 3 with JumpImpulse 10 adds 7, and falling
                // adds the full 10.
                var impulse = Vector3.up * _body.mass * (_body.velocity.y > 0f ? JumpImpulse - _body.velocity.y : JumpImpulse);
                _body.AddForce(impulse, ForceMode.Impulse);
            }
    }

    private bool CheckGrounded()
    {
        RaycastHit[] hits = new RaycastHit[0];
        // The cast starts at the centre of the lower hemisphere. A sphere at 85% of the radius,
        // swept 0.2 downward, looks for floor under the feet.
        Vector3 start_point = new Vector3(_transform.position.x, _collider.bounds.min.y + _collider.radius, _transform.position.z);

        hits = Physics.SphereCastAll(start_point, _collider.radius * 0.85f, Vector3.down, 0.2f, JumpCheckMask);
        bool is_grounded = hits.Length > 0;
        if (is_grounded)
            _ground = hits[0];
        else
            _ground = null;

        // Gravity acts only while the cast misses, so a grounded body gets no downward pull.
        _body.useGravity = !is_grounded;

        return is_grounded;
    }

    /// <summary>
    /// Casts upward from the top of the capsule; when not standing the distance also covers the
    /// height still missing to full WalkBodySize, so standing up is refused under low ceilings.
    /// </summary>
    private bool CheckCanMoveUp()
    {
        RaycastHit[] hits = new RaycastHit[0];
        Vector3 start_point = new Vector3(_transform.position.x, _collider.bounds.max.y - _collider.radius, _transform.position.z);
        float length = JumpCheckDistance;
        // Example: crouched at height 2.25 with WalkBodySize 4.5, the cast travels 0.25 + 2.25 =
        // 2.5 above the top.
        if (Pose != CharacterPose.Stand)
            length += WalkBodySize - _collider.height;
        hits = Physics.SphereCastAll(start_point, _collider.radius, Vector3.up, length, JumpCheckMask);
        return CanMoveUp = (hits.Length == 0);
    }

    private void Landing() //Приземление персонажа
    {
        var prev_grounded = isGrounded;
        isGrounded = CheckGrounded();
        if (isGrounded != prev_grounded) //При приземлении
        {
            if (!prev_grounded)
            {
                Vector3 relVel = transform.InverseTransformPoint(_body.velocity + transform.position);
                relVel *= -1f;

                Vector3 vel = new Vector3(relVel.x, 0f, relVel.z).normalized * relVel.y;
                relVel.x = 0f;
                relVel.z = 0f;
            }
        }
        // Jumping clears on any frame the ground cast hits, which allows Jump again.
        if (isGrounded && Jumping) //Обнуление прыжка
            Jumping = false;
    }

    private void MovePlayerInput()
    {
        MovePlayer(TouchInput.MoveX, TouchInput.MoveY);
    }

    private void MovePlayer(float AxisMoveX, float AxisMoveY)
    {
        Speed = WalkSpeed;
        if (!GameManager.Instance.PlayerIsHunter)
            if (Mathf.Abs(AxisMoveX) > 1 / Mathf.Sqrt(2) || AxisMoveY < 0f)
                Speed *= .5f;

        // Running replaces that with 10 × 2 = 20 and drains RunCharge by DeltaRunCharge each step.
        // Otherwise charge refills at half that rate. Both stay within 0 to 100.
        if ((AxisMoveX != 0 || AxisMoveY != 0) && Running)
        {
            Speed = WalkSpeed * RunSpeedMultiplier;
            RunCharge = Mathf.Clamp(RunCharge - DeltaRunCharge, 0f, 100f);
        }
        else
            RunCharge = Mathf.Clamp(RunCharge + DeltaRunCharge / 2f, 0f, 100f);

        // With no input, a grounded body keeps 90% of its velocity each step, about 35% after ten
        // steps.
        if (AxisMoveX != 0 || AxisMoveY != 0)
            horizontal_move(AxisMoveX, AxisMoveY);
        else
            if (isGrounded)
            _body.velocity *= 0.9f;
    }

    private void horizontal_move(float AxisMoveX, float AxisMoveY)
    {
        if (Pose == CharacterPose.Crouch)
            Speed *= CrouchSpeedMultiplier;
        else
            if (Pose == CharacterPose.Crawl)
                Speed *= CrawlSpeedMultiplier;

        Vector3 targetVelocity = new Vector3(AxisMoveX, 0f, AxisMoveY);

        targetVelocity = transform.TransformDirection(targetVelocity);
        targetVelocity *= Speed;

        Vector3 velocity = _body.velocity;
        // Only the gap to the target is requested, clamped per axis: a target of 10 with current 2
        // gives 8, cut to 5. Acceleration mode ignores mass. Y is zeroed, so vertical motion is
        // left to gravity and jumps.
        Vector3 velocityChange = (targetVelocity - velocity);
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
        velocityChange.y = 0;
        _body.AddForce(velocityChange, ForceMode.Acceleration);
    }

    public float MoveSpeed
    {
        get
        {
            // Counts pose and running only: running while crouched gives 10 × 2 × 0.5 = 10. The
            // sideways and backward halving in MovePlayer is not included.
            return WalkSpeed
                * (Running ? RunSpeedMultiplier : 1f)
                * (Pose == CharacterPose.Crawl ? CrawlSpeedMultiplier : (Pose == CharacterPose.Crouch ? CrouchSpeedMultiplier : 1f));
        }
    }

    #endregion

    #region Смена положения

    public void StandUp()
    {
        // Standing needs headroom, and its duration depends on the pose being left.
        if (Pose != CharacterPose.Stand && CanMoveUp)
            StartCoroutine(ChangePose(CharacterPose.Stand, Pose == CharacterPose.Crouch ? CrouchTime : CrawlTime, WalkBodySize));
    }

    public void Crouch()
    {
        if (Pose != CharacterPose.Crouch)
            StartCoroutine(ChangePose(CharacterPose.Crouch, CrouchTime, WalkBodySize * CrouchBodySizeMultiplier));
    }

    public void Crawl()
    {
        if (Pose != CharacterPose.Crawl)
            StartCoroutine(ChangePose(CharacterPose.Crawl, CrawlTime, WalkBodySize * CrawlBodySizeMultiplier));
    }
    #endregion

    #region Корутины

    public IEnumerator ChangePose(CharacterPose pose, float time, float target_size)
    {
        // Pose is set before resizing starts, so a later ChangePose overwrites it and this loop
        // exits at its next check.
        Pose = pose;
        float startTime = Time.timeSinceLevelLoad;

        float d_height;
        while (Time.timeSinceLevelLoad - startTime < time)
        {
            // Each frame closes fraction t of the remaining gap. From 4.5 toward 2.25 with t at
            // 0.4, the height becomes 3.6, so d_height is 0.9.
            float t = (Time.timeSinceLevelLoad - startTime) / time;
            d_height = _collider.height - Mathf.Lerp(_collider.height, target_size, t); //Изменение высоты
            _collider.height -= d_height;
            // Shifting down by half the change keeps the capsule's bottom fixed, so only the top
            // moves.
            _transform.position -= new Vector3(0f, d_height / 2f, 0f); //Корректировака позиции
            if (Pose != pose) //Принудительное окончание
                yield break;

            yield return null;
        }
        // After the time runs out, the height snaps to target_size exactly.
        d_height = _collider.height - target_size;
        _collider.height -= d_height;
        _transform.position -= new Vector3(0f, d_height / 2f, 0f);
        yield break;
    }

    private IEnumerator chake_head(float angle)
    {
        var current_angle = SlopeCameraRotation.localEulerAngles.z;
        // Folds as the rotation properties do, so 350 becomes -10.
        if (current_angle > 180f)
            current_angle -= 360f;

        float diff = Mathf.Abs(current_angle - angle);
        while (diff > MinSens)
        {
            // Closes 35% of the gap per frame until it is within MinSens, which serves here as a
            // 0.1 degree tolerance.
            current_angle = Mathf.Lerp(current_angle, angle, 0.35f);
            SlopeCameraRotation.localEulerAngles = new Vector3(0f, 0f, current_angle);
            diff = Mathf.Abs(current_angle - angle);
            yield return null;
        }

        current_angle = angle;
        SlopeCameraRotation.localEulerAngles = new Vector3(0f, 0f, current_angle);

        diff = Mathf.Abs(angle);
        float speed = 0.01f;
        while (diff > MinSens)
        {
            // The rate starts at 0.01 and grows by half each frame. By the thirteenth frame it
            // exceeds 1, where Lerp reaches zero.
            current_angle = Mathf.Lerp(current_angle, 0f, speed);
            SlopeCameraRotation.localEulerAngles = new Vector3(0f, 0f, current_angle);
            diff = Mathf.Abs(current_angle);
            speed *= 1.5f;
            yield return null;
        }

        SlopeCameraRotation.localEulerAngles = new Vector3(0f, 0f, 0f);
    }
    #endregion

    internal void FillReferences()
    {
        _transform = GetComponent<Transform>();
        _body = GetComponent<Rigidbody>();
        _collider = GetComponent<CapsuleCollider>();
        // Looks up the direct children named vertical and slope to use as the pitch and roll
        // pivots.
        VerticalCameraRotation = transform.FindChild("vertical");
        SlopeCameraRotation = transform.FindChild("slope");
    }
}
