/*
 * Shows a text label for a while, fades it out, then deactivates its own GameObject. Show ignores
 * calls while the popup is already visible and runs on scaled time. ShowTimeIndependent always
 * replaces the text and restarts, and it runs on unscaled time, so it still works when timeScale
 * is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupInfo : MonoBehaviour
{
    public Text label;
    public float show_time;
    public float flash_time;

    public void Show(string text)
    {
        if (gameObject.activeSelf)
            return;

        gameObject.SetActive(true);
        StopAllCoroutines();
        label.text = text;

        StartCoroutine("cr_Show");
    }

    //Показывает текст не зависимо от timeScale
    public void ShowTimeIndependent(string text)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        label.text = text;
        StartCoroutine("cr_ShowTimeIndependent");
    }

    private IEnumerator cr_ShowTimeIndependent()//Тот же, что и cr_Show, только с Time.unscaledDeltaTime
    {
        Color col = Color.white;
        float t = show_time;
        label.color = col;
        yield return null;
        while (t > 0)
        {
            yield return null;
            t -= Time.unscaledDeltaTime;
            // Alpha is t / flash_time. For example, with show_time 3 and flash_time 1 it starts at
            // 3 and only drops below 1 in the last second, reaching 0 at the end.
            col.a = t / flash_time;
            label.color = col;
        }
        gameObject.SetActive(false);
    }

    private IEnumerator cr_Show()
    {
        Color col = Color.white;
        float t = show_time;
        label.color = col;
        // This waits show_time before counting another show_time down, so the whole popup lasts
        // about twice show_time. The unscaled version starts counting after a single frame.
        yield return new WaitForSeconds(show_time);
        while (t > 0)
        {
            yield return null;
            t -= Time.deltaTime;
            col.a = t / flash_time;
            label.color = col;
        }
        gameObject.SetActive(false);
    }
}
