using UnityEngine;
using UnityEngine.UI;

public class UseBar : MonoBehaviour
{
    public Image filler;
    public Color normal_color, special_color;

    public void Normal()
    {
        filler.color = normal_color;
    }

    public void Special()
    {
        filler.color = special_color;
    }
}
