using UnityEngine;

/// <summary>
/// Same stream layout as Phantom; Start takes the parent's Rigidbody and this transform, as Phantom
/// does for its own bot.
/// </summary>
public class PhantomBot : Photon.MonoBehaviour
{
    public bool bot = false;
    public float AnimAngle;
    public bool Crouch = false;
    Rigidbody rigid;
    Transform trans;
    Quaternion prev_rot;

    public Victim victim;

    Vector3 rec_vel;

    void Start()
    {
        rigid = transform.parent.GetComponent<Rigidbody>();
        trans = transform;
        prev_rot = trans.rotation;
    }

    void Update()
    {
        float angle; Vector3 axis;
        (trans.rotation * Quaternion.Inverse(prev_rot)).ToAngleAxis(out angle, out axis);
        rec_vel = axis * (Mathf.DeltaAngle(0f, angle) * Mathf.Deg2Rad / Time.deltaTime);
        prev_rot = trans.rotation;
    }

    //  Метод запуcкается не в классе, где висит, а задается делегатом в PhotonView, после этого сигнатура меняется на следующую
    //  Указывает какие данные лучше передавать
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) 
    {
        if (stream.isWriting) // if is owner
        {
            if(rigid != null)
            {
                // Unlike Phantom, this starts at 0 and always reads local input and the Player
                // pose, even for a bot.
                float angle = 0f;
                if(Input.touchCount > 0) // if touch controls
                    angle = Mathf.Atan2(TouchInput.MoveY, TouchInput.MoveX);
                else // if keyboard/joystick controls
                    angle = Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"));
                Crouch = Player.Instance.Controller.Pose == CharacterPose.Crouch;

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
                Vector3 position = (Vector3)stream.ReceiveNext(); //  read in order it sent
                Quaternion rotation = (Quaternion)stream.ReceiveNext();
                Vector3 velocity = (Vector3)stream.ReceiveNext();
                Vector3 angular_velocity = (Vector3)stream.ReceiveNext();

                Crouch = (bool)stream.ReceiveNext();
                AnimAngle = (float)stream.ReceiveNext();

                //  apply
                rigid.velocity = velocity;
                rigid.angularVelocity = angular_velocity;

                // snap transform only when it drifted too far
                if((trans.position - position).sqrMagnitude > 5.0f)
                    trans.position = position;

                if((trans.rotation.eulerAngles - rotation.eulerAngles).sqrMagnitude > 20.0f)
                    trans.rotation = rotation;
            }
        }
    }
}
