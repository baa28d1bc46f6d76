/*
 * Shows or hides a trailer highlight and sprite for the instrument this object belongs to, and
 * reports when the tractor is inside its trigger. The highlight turns off on every plug event; on
 * unplug it turns on in free play, or in mission play when the current task or mission level calls
 * for this instrument type. Both handlers run in Start and again three frames later, plug before
 * unplug each time, so the starting state is the unplug result. Trigger stay and exit set the
 * fields controller's TraktorNearTrailer, which feeds its plug button check.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TrailerZoneChecker : MonoBehaviour
{
    const string LAYER_NAME = "Player";
    /// <summary>
    /// Only a collider whose object has exactly this name counts as the tractor.
    /// </summary>
    const string VEHICLE_NAME = "HeadTracktor";

    public GameObject trailerSprite;
    SpriteRenderer _sr;
    TraktorInstrument _instrument;
    Field[] _fieldsRef;
    Field _firstField;
    GameObject _highlightObj;

    // Use this for initialization
    void Start()
    {
        if (trailerSprite != null)
        {
            _sr = trailerSprite.GetComponent<SpriteRenderer>();
        }

        // Expects this object to be a child of the instrument object.
        _instrument = transform.parent.GetComponent<TraktorInstrument>();

        _highlightObj = transform.Find("HighlightTrailer").gameObject;

        _fieldsRef = GameManager.instance.fieldsController.farmFields;
        // Matches by GameObject name, unlike FieldsController, which matches fieldInfo.fieldName.
        _firstField = _fieldsRef.First(i => i.name == "Field");

        GameManager.instance.fieldsController.TrailerPluged += FieldsController_TrailerPluged;
        GameManager.instance.fieldsController.TrailerUnpluged += FieldsController_TrailerUnpluged;
        StartCoroutine(FirstCheck());
        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }

    IEnumerator FirstCheck()
    {
        yield return null;
        yield return null;
        yield return null;
        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }

    void FieldsController_TrailerUnpluged()
    {
        // Free mode always highlights. Mission mode highlights either the container instrument
        // when the task needs fertilizer or sugar bought, a container load or a winery delivery,
        // or the instrument the first field requires on mission levels 2, 4 and 5; otherwise the
        // state is left as it was.
        if (PlayerData.GameRegime == GameRegime.Free)
        {
            _highlightObj.SetActive(true);
            _sr.enabled = true;
        }
        else if (_fieldsRef.Length > 0 && PlayerData.GameRegime == GameRegime.Mission &&
            ((GameManager.instance.taskController.currentTask.actionRequired == ItemType.FertilizerBought ||
            GameManager.instance.taskController.currentTask.actionRequired == ItemType.SugarBought ||
            GameManager.instance.taskController.currentTask.actionRequired == ItemType.LoadedInContainer ||
            GameManager.instance.taskController.currentTask.actionRequired == ItemType.GrapeDeliveredToWinary)
            && _instrument.type == TraktorInstrumentType.Bandit750_Container)
            ||
            ((_fieldsRef.Length > 0 && _firstField.fieldRequiresInstrument == _instrument.type)
            && (PlayerData.missionLevel == 2 || PlayerData.missionLevel == 4 || PlayerData.missionLevel == 5))
            )
        {
            _highlightObj.SetActive(true);
            _sr.enabled = true;
        }
    }

    void FieldsController_TrailerPluged()
    {
        _highlightObj.SetActive(false);
        _sr.enabled = false;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name == VEHICLE_NAME)
        {
            // Runs on every physics step while overlapping, so the plug button check reruns each
            // step.
            GameManager.instance.fieldsController.TraktorNearTrailer = true;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == VEHICLE_NAME)
        {
            GameManager.instance.fieldsController.TraktorNearTrailer = false;
        }
    }
}
