using UnityEngine;
using UnityEngine.UI;

public class SliderKostil : MonoBehaviour
{

    // Use this for initialization
    void OnEnable()
    {
        var obj = transform.FindChild("Fill Area");
        Slider slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener((val) => {
            if(val < 0.02f)
            {
                obj.gameObject.SetActive(false);
            }
            else
            {
                obj.gameObject.SetActive(true);
            }
        });
    }

    void OnDisable()
    {
        Slider slider = GetComponent<Slider>();
        slider.onValueChanged.RemoveAllListeners();
    }
}
