using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Set translation message to Text
/// </summary>
public class TranslationLabel : MonoBehaviour
{
    public string Parameter;
    void Start()
    {
        // Without a Text component nothing is set.
        if (GetComponent<Text>())
            GetComponent<Text>().text = TranslationManager.Instance.GetTranslation(Parameter);
    }
}
