/*
 * The round banner: RoundSystem writes its round, wave and countdown messages here, and switches
 * the banner's pulse off while a countdown runs. The text is stored exactly as given, since
 * RoundSystem reads an empty banner as "no message showing".
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.UI
{
    public class RoundSystemUI : MonoBehaviour
    {
        public Text roundText;
        public TextPulse roundTextPulse;

        public void SetRoundText(string text)
        {
            roundText.text = text;
        }
    }
}
