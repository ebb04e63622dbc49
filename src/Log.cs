/*
 * Every logging method here has an empty body, so calls such as Log.White elsewhere compile but
 * produce no output.
 */
using UnityEngine;

public class Log : MonoBehaviour
{
    public static void Info (string x) { }
    public static void Warning(string x) { }
    public static void Error (string x) { }

    public static void Red(string x) { }
    public static void Green(string x) { }
    public static void Blue(string x) { }
    public static void Yellow(string x) { }
    public static void White(string x) { }
    public static void Magenta(string x) { }
    public static void Violet(string x) { }
    public static void Black(string x) { }
}
