/*
 * Keeps a networked character's body in step across clients through Photon. In Start, an owned
 * avatar drives its parent's Rigidbody. A remote one instead instantiates a Resources prefab
 * chosen by role and victim index, places itself under it, and wires up detection, animation and
 * pain and death clips. Update measures the body's turn rate. OnPhotonSerializeView sends the
 * owner's pose, velocities, crouch and input angle and applies them on other clients. OnDestroy
 * removes the parent body along with this object.
 */
using UnityEngine;

public class Phantom : Photon.MonoBehaviour
{
    /// <summary>
    /// Highest victim prefab index. Random.Range with an int upper bound excludes that bound, so
    /// the + 1 below yields 0, 1 or 2.
    /// </summary>
    const int max_victim_index = 2;
    public bool bot = false;
    public float AnimAngle = Mathf.PI/2f;
    public bool Crouch = false;
    Rigidbody rigid;
    public Transform trans;
    Quaternion prev_rot = Quaternion.identity;
    public Victim victim;

    public AudioSource audio_source;
    public AudioClip[] Pain, Death;

    Vector3 rec_vel;

    public VictimDetection victim_detection;

    bool init = false;

    void Start()
    {
        if(bot)
        {
            if(photonView.isMine)
            {
                // An owned bot keeps its existing parent as the body, and its victim detection is
                // searched under the parent's first child.
                transform.localPosition = Vector3.zero;
                trans = transform;
                rigid = transform.parent.GetComponent<Rigidbody>();
                if(victim != null)
                {
                    victim_detection = transform.parent.GetChild(0).GetComponentInChildren<VictimDetection>();
                    victim_detection.phantom = this;
                    victim_detection.Init();

                    if(transform.parent.name == "BotVictim2") // assign female sounds
                    {
                        Pain = Resources.LoadAll<AudioClip>("sfx/pain/female/");
                        Death = Resources.LoadAll<AudioClip>("sfx/death/female/");
                    }
                    else // assign male sounds
                    {
                        Pain = Resources.LoadAll<AudioClip>("sfx/pain/male/");
                        Death = Resources.LoadAll<AudioClip>("sfx/death/male/");
                    }
                }
            }
            else
            {
                // Remote bot copies pick a random prefab, e.g. 1 loads OtherPlayerVictim1; index 2
                // gets the female clips.
                int victim_type = Random.Range(0, max_victim_index + 1);
                string name = "OtherPlayerVictim" + victim_type;

                GameObject prefab = Resources.Load<GameObject>(name);
                if(prefab == null)
                    Debug.LogError(name + " is not found");

                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                obj.transform.localPosition = Vector3.zero;
                transform.parent = obj.transform;
                transform.localPosition = Vector3.zero;

                rigid = obj.GetComponent<Rigidbody>();
                // Here trans is the new prefab root, so rotation measuring and snapping act on the
                // whole body rather than on this child.
                trans = transform.parent;
                prev_rot = trans.rotation;

                if(victim != null)
                {
                    victim_detection = obj.GetComponentInChildren<VictimDetection>();
                    VictimAnimation victim_animation = obj.GetComponentInChildren<VictimAnimation>();
                    victim_detection.phantom = this;
                    victim_detection.Init();

                    victim_animation.phantom = this;

                    if(victim_type == 2) // assign female sounds
                    {
                        Pain = Resources.LoadAll<AudioClip>("sfx/pain/female/");
                        Death = Resources.LoadAll<AudioClip>("sfx/death/female/");
                    }
                    else // assign male sounds
                    {
                        Pain = Resources.LoadAll<AudioClip>("sfx/pain/male/");
                        Death = Resources.LoadAll<AudioClip>("sfx/death/male/");
                    }
                }
            }
                
            // Bots return before init is set, so Update never measures their turn and they send a
            // zero angular velocity.
            return;
        }

        string role = (string)photonView.owner.customProperties["Role"];

        if(role == "Hunter") // assign global var to hunter
        {
            // Registered on every client, owned or not, so the game manager can reach the hunter's
            // Phantom.
            GameManager.Instance.Hunter.Phantom = this;
        }

        if(photonView.isMine)
        {
            transform.localPosition = Vector3.zero;
            rigid = transform.parent.GetComponent<Rigidbody>();
            trans = transform;

            Pain = Resources.LoadAll<AudioClip>("sfx/pain/male/");
            Death = Resources.LoadAll<AudioClip>("sfx/death/male/");
        }
        else
        {
            if(role == "Victim")
            {
                // The avatar owner's ID picks the index. Example: owner ID 2 gives index 1; ID 5
                // gives 4, above 2, so a random 0..2 is used.
                int victim_type = photonView.owner.ID - 1;

                if(victim_type > max_victim_index)
                    victim_type = Random.Range(0, max_victim_index + 1);

                // Appending the index gives names such as Victim1; a hunter keeps "Hunter" and
                // loads OtherPlayerHunter below.
                role += victim_type.ToString();
            }

            // assign female or male sounds
            if(role == "Victim2")
            {
                Pain = Resources.LoadAll<AudioClip>("sfx/pain/female/");
                Death = Resources.LoadAll<AudioClip>("sfx/death/female/");
            }
            else
            {
                Pain = Resources.LoadAll<AudioClip>("sfx/pain/male/");
                Death = Resources.LoadAll<AudioClip>("sfx/death/male/");
            }

            string name = "OtherPlayer" + role;

            GameObject prefab = Resources.Load<GameObject>(name);
            if(prefab == null)
                Debug.LogError(name + " not found");

            GameObject obj = GameObject.Instantiate(prefab) as GameObject;
            obj.transform.localPosition = Vector3.zero;
            // This object becomes a child of the prefab at its origin, so OnDestroy later removes
            // the prefab too.
            transform.parent = obj.transform;
            transform.localPosition = Vector3.zero;

            rigid = obj.GetComponent<Rigidbody>();
            trans = obj.transform;

            if((string)photonView.owner.customProperties["Role"] == "Hunter")
            {
                // A remote hunter hands its animation component and tentacle animators to the game
                // manager's hunter entry.
                GameManager.Instance.Hunter.Anim = obj.GetComponent<HunterAnimation>();
                GameManager.Instance.Hunter.animators = GameManager.Instance.Hunter.Anim.Tentacles;
            }
            else
            {
                transform.parent.GetComponent<VictimAnimation>().phantom = this;

                victim_detection = obj.GetComponentInChildren<VictimDetection>();
                victim_detection.phantom = this;
                victim_detection.Init();
            }
        }

        // FindObjectOfType returns the first HunterAnimation found in the scene and links it to
        // this remote hunter.
        if((string)photonView.owner.customProperties["Role"] == Roles.Hunter.ToString() && !photonView.isMine)
            FindObjectOfType<HunterAnimation>().phantom = this;

        prev_rot = trans.rotation;

        init = true;
    }

    void OnDestroy()
    {
        if(transform.parent != null)
            Destroy(transform.parent.gameObject);
    }

    void Update()
    {
        if(!init) return;

        // Rotation rate in radians per second about the turn's axis, as angularVelocity takes it; the
        // short way round, so a wrap such as 359 to 1 gives 2 degrees.
        float angle; Vector3 axis;
        (trans.rotation * Quaternion.Inverse(prev_rot)).ToAngleAxis(out angle, out axis);
        // E.g. a 9 degree turn in a 0.02 s frame gives 9 × 0.01745 / 0.02 ≈ 7.85 rad/s.
        rec_vel = axis * (Mathf.DeltaAngle(0f, angle) * Mathf.Deg2Rad / Time.deltaTime);
        prev_rot = trans.rotation;
    }

    //  Метод запуcкается не в классе, где висит, а задается делегатом в PhotonView, после этого сигнатура меняется на следующую
    //  Указывает какие данные лучше передавать
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) 
    {
        // Six values go out in a fixed order, and the receiver reads them back in that same order;
        // adding or reordering a value means changing both sides here and in PhantomBot.
        if (stream.isWriting) // if is owner
        {
            if(rigid != null)
            {
                // Bots send PI/2, the value Atan2(1, 0) gives for full forward input, and never
                // report crouching.
                float angle = Mathf.PI/2f;
                Crouch = false;
                if(!bot)
                {
                    // The angle in radians comes from Atan2(vertical, horizontal): full right
                    // gives 0 and full forward gives PI/2.
                    if(Input.touchCount > 0) // if touch controls
                        angle = Mathf.Atan2(TouchInput.MoveY, TouchInput.MoveX);
                    else // if keyboard/joystick controls
                        angle = Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"));
                    Crouch = Player.Instance.Controller.Pose == CharacterPose.Crouch;
                }
                //  send position over the sync
                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
                stream.SendNext(rigid.velocity);
                stream.SendNext(rec_vel);

                stream.SendNext(Crouch);
                stream.SendNext(angle);
            }
        }
        else //  is receiving to other player
        {
            if(rigid != null)
            {
                if(victim != null)
                {
                    // Once the victim is dead, incoming updates are not applied and the body is
                    // left to its local physics.
                    if(victim.Dead)
                    {
                        return;
                    }
                }
                Vector3 position = (Vector3)stream.ReceiveNext(); //  read in order it sent
                Quaternion rotation = (Quaternion)stream.ReceiveNext();
                Vector3 velocity = (Vector3)stream.ReceiveNext();
                Vector3 angular_velocity = (Vector3)stream.ReceiveNext();

                Crouch = (bool)stream.ReceiveNext();
                AnimAngle = (float)stream.ReceiveNext();

                //  apply
                rigid.velocity = velocity;
                // Velocities are applied on every update so the body keeps moving between updates.
                // Position is only corrected when it is more than about 2.24 units off (squared
                // distance 5).
                rigid.angularVelocity = angular_velocity;

                // snap transform only when it drifted too far
                if((trans.position - position).sqrMagnitude > 5.0f)
                    trans.position = position;

                // Rotation snaps when the squared Euler difference exceeds 20; e.g. 5 degrees of
                // yaw gives 25 and snaps, while 4 gives 16 and does not.
                if((trans.rotation.eulerAngles - rotation.eulerAngles).sqrMagnitude > 20.0f)
                    trans.rotation = rotation;
            }
        }
    }
}
