/*
 * On Start, fills the first child Text with the "Comics_Skip" translation.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipButton : MonoBehaviour
{

    void Start()
    {
        GetComponentInChildren<Text>().text = TranslationManager.Instance.GetTranslation("Comics_Skip");
    }

    public void start_game()
    {

    }

}
