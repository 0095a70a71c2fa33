/*
 * Component whose Update, FixedUpdate and DropItem bodies are all empty.
 */
using UnityEngine;

public class PlayerActions : MonoBehaviour
{
    void Update()
    {
    }

    public void DropItem()
    {

    }

    void FixedUpdate()
    {
    }
}
