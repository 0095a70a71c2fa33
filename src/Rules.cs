/*
 * Fills the Label with the rules for the player's role, using Russian text when the system
 * language is Russian and English for every other language. The role comes from
 * GameManager.Instance.PlayerIsHunter: hunter players see the Slender rules and all others see the
 * Student rules. GameManager must exist before this Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rules : MonoBehaviour
{
    public Text Label;
    string Rus, Eng;
    void Start()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            if (GameManager.Instance.PlayerIsHunter)
            {
                Rus = "Ваша роль: Слендер. "  +"\n"+ " Задача: Поймать всех студентов до того как они найдут все куклы. Найденная кукла - минус жизнь Слендера. Куклы находятся в ящиках.";
            }
            else
            {
                Rus = "Ваша роль: Студент. "+"\n"+" Задача: Найти и уничтожить 5 кукол Слендера. Куклы находятся в ящиках.";
            }
            Label.text = Rus;
        }
              
        else
        {
            if (GameManager.Instance.PlayerIsHunter)
            {
                Eng = "You are Slender. " + "\n" + " Your task is to find and eliminate all the students before they can find all the dolls. Each doll found reduces your life by 1. Dolls are found in chests. ";
            }
            else
            {
                Eng = "You are a Student. " + "\n" + " Your task is to find and destroy 5 Slender dolls. Dolls are found in chests.";
            }
            Label.text = Eng;

        }
            

    }
}
