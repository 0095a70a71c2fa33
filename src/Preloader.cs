using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        // Loads the scene named "menu" as soon as this object starts.
        SceneManager.LoadScene("menu");
	}
}
