/*
 * Picks the Russian or English sprite for this object's Image from the system language, using
 * English for every language except Russian.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateLabelImage : MonoBehaviour
{
    public Image LabelImage;
    public Sprite Rus;
    public Sprite Eng;
    // Use this for initialization
    void Start()
    {
        LabelImage = GetComponent<Image>();
        if (Application.systemLanguage == SystemLanguage.Russian)
            LabelImage.sprite = Rus;
        else
            LabelImage.sprite = Eng;
    }
}
