/*
 * Holds the player's health, stress and control flags, and exposes itself through the static
 * Instance. Update recomputes the main camera's frustum planes every frame and calls Death once Hp
 * reaches zero. Death releases the rigidbody's constraints, turns gravity on, disables the
 * controller components and swaps the collider's material. Damage, AddHp and SetStress keep their
 * values within 0 to 100.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [Header("    Cheat")]
    #region Параметры
    public bool Immortal = false;
    #endregion

    #region Ссылки
    [Header("    Links")]
    public static Player Instance = null;
    public Camera camera;
    public HeadLeveling Head;
    public MoveController Controller;
    public PlayerActions Actions;

    public PlayerVoice Voice;
    [HideInInspector]
    public Rigidbody Body;
    public CapsuleCollider BodyCollider;
    public PhysicMaterial pl_out;
    #endregion

    #region Состояния
    [Header("    Base")]
    public bool Dead = false;
    [Range(0, 100)]
    public float Hp = 100;
    [Range(0, 100)]
    public float Stress = 0;
    [Range(0f, 5f)]
    public float HitSensitivity = 1f;
    public float SharpImpactSensivity = 1.5f;
    public float HeadHeight = 0.7f;

    //Освещение
    public Transform Hand;

    //Озвучка
    [Header("    States")]
    [HideInInspector]
    public bool Talking = false;
    [HideInInspector]
    public bool Breathing = false;

    [HideInInspector]
    public bool Dying = false;
    #endregion

    #region Звуки
    [Header("    Sounds")]
    [Range(0, 1f)]
    public float StepVolume = 1f;
    public AudioSource LeftStepAS, RightStepAS, JumpAS;
    #endregion

    #region Скримеры
    [Header("    Screamers")]
    public LayerMask ScreamerCheckmask;
    #endregion

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recently woken player wins.
        Instance = this;
        Stress = 0f;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public Plane[] Planes = new Plane[0];

    void Update()
    {
        // Holds the six frustum planes of Camera.main, refreshed each frame.
        Planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        // An exact comparison works because Damage and AddHp clamp Hp to a floor of 0.
        if (Hp == 0f)
            Death();
    }

    [HideInInspector]
    public bool move = true, sight = true, control = true; //Производить ли соответствующие действия

    private void Death()
    {
        if (Immortal) return;
        Debug.Log("Player is dead");
        // Dead makes the teardown run only once. Setting enabled to false stops this Update from
        // running.
        if (!Dead)
        {
            Dead = true;

            Body.constraints = RigidbodyConstraints.None;
            Body.useGravity = true;

            if (Actions != null)
                Actions.enabled = false;

            Controller.enabled = false;
            enabled = false;

            BodyCollider.material = pl_out;
            BodyCollider.enabled = false;
            BodyCollider.enabled = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    #region Interface

    public bool EnableAllControl
    {
        set
        {
            move = control = sight = value;
        }
    }

    public void Damage(float damage)
    {
        Hp = Mathf.Clamp(Hp - damage, 0f, 100f);
    }
    public void DamageImpact(float impact)
    {
        // impact is a fraction of max HP, so 0.3 deals 30 damage.
        Damage(impact * GetMaxHp());
    }

    public void SetStress(float d_stress)
    {
        Stress = Mathf.Clamp(Stress + d_stress, 0f, 100f);
    }

    public float GetMaxHp()
    {
        return 100f;
    }

    public void AddHp(float hp)
    {
        Hp = Mathf.Clamp(Hp + hp, 0f, 100f);
    }
    #endregion

    public void FillReferences()
    {
        Instance = this;

        camera = GetComponentInChildren<Camera>();
        Controller = GetComponentInChildren<MoveController>();
        Actions = GetComponent<PlayerActions>();

        Body = GetComponentInChildren<Rigidbody>();
        BodyCollider = GetComponentInChildren<CapsuleCollider>();

        Head = GetComponentInChildren<HeadLeveling>();

        // Needs at least three AudioSources in children; they are assigned in hierarchy order.
        var AS = GetComponentsInChildren<AudioSource>();

        LeftStepAS = AS[0];
        RightStepAS = AS[1];
        JumpAS = AS[2];
    }
}
