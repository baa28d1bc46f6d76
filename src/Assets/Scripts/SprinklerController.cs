/*
 * Drives the sprinkler instrument from a UI button. Each press flips the animator's "Active" bool,
 * swaps the button sprite and locks the button for 10 seconds. Turning the sprinkler on starts the
 * particles 10 seconds later. Eight seconds after any press, the trigger and solid colliders are
 * switched to match the bool. Unplugging the trailer while active acts like a press that switches
 * it off, and plugging a trailer stops the particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SprinklerController : MonoBehaviour
{
    const string SPRINKLE_ANIM_STATE = "Active";

    public Sprite workState;
    public Sprite driveState;

    public ParticleSystem[] particleRefs;

    Button sprinklerButton;
    TraktorInstrument sprinklerInstrument;
    Animator sprinklerAnimator;
    Collider triggerSprinkler;
    List<Collider> colliders;

    void Start()
    {
        sprinklerInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Sprinkler);
        sprinklerAnimator = sprinklerInstrument.gameObject.GetComponent<Animator>();

        colliders = new List<Collider>();

        // Splits the instrument's colliders: the trigger (the last one found if there are several)
        // and the solid colliders are both switched to follow the work state.
        var componentsCollider = sprinklerAnimator.transform.GetComponents<Collider>();
        foreach (var c in componentsCollider)
        {
            if (c.isTrigger)
            {
                triggerSprinkler = c;
            }
            else
            {
                colliders.Add(c);
            }
        }

        // The work trigger starts off until the first press.
        triggerSprinkler.enabled = false;

        sprinklerButton = GameManager.instance.individualSprinklerGUI.Find("SprinkleButton").GetComponent<Button>();
        sprinklerButton.onClick.AddListener(SprinklerButtonHandler);
        GameManager.instance.fieldsController.TrailerUnpluged += TrailerUnplugedHandler;
        GameManager.instance.fieldsController.TrailerPluged += () => {
            StopParticles();
        };
    }

    void StopParticles()
    {
        // Looks for particles in this order: the plugged instrument's particles, then those under
        // the scene object "UF1801_watering", then particleRefs.
        ParticleSystem[] particles = null;
        if (GameManager.instance.fieldsController.currentInstrument != null)
        {
            particles = GameManager.instance.fieldsController.currentInstrument.GetComponentsInChildren<ParticleSystem>();
        }
        else if (particles == null)
        {
            particles = GameObject.Find("UF1801_watering").GetComponentsInChildren<ParticleSystem>();
        }
        if (particles == null)
        {
            particles = particleRefs;
        }
        if (particles == null)
            return;

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    void TrailerUnplugedHandler()
    {
        // This only switches the sprinkler off; when the bool is already false, nothing happens.
        if (sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
        {
            SprinklerButtonHandler();
        }
    }

    void SprinklerButtonHandler()
    {
        // Flips the state first, so the checks below read the new value.
        sprinklerAnimator.SetBool(SPRINKLE_ANIM_STATE, !sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE));
        StartCoroutine(SetTrigger());

        if (!sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
        {
            sprinklerButton.image.overrideSprite = workState;
            StopParticles();
        }
        else
        {
            sprinklerButton.image.overrideSprite = driveState;
            // Particles start 10 seconds after turning on. Invoke finds the method by name, so
            // renaming EnableParticles breaks this call.
            Invoke("EnableParticles", 10f);
        }
        sprinklerButton.interactable = false;

        // Locks the button for 10 seconds, the same as the particle delay, so presses cannot pile
        // up delayed calls.
        Invoke("EnableButton", 10f);

    }

    void EnableButton()
    {
        sprinklerButton.interactable = true;
    }

    void EnableParticles()
    {
        if (GameManager.instance.fieldsController.currentInstrument == null)
            return;
        // If the sprinkler was switched off during the 10-second wait, this stops the particles
        // instead of starting them.
        if (!sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
        {
            sprinklerButton.image.overrideSprite = workState;
            ParticleSystem[] particles = GameManager.instance.fieldsController.currentInstrument.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
            return;
        }

        ParticleSystem[] myParticles = GameManager.instance.fieldsController.currentInstrument.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < myParticles.Length; i++)
        {
            // Looping is forced so the spray keeps going until StopParticles runs.
            myParticles[i].loop = true;
            myParticles[i].Play();
        }
    }

    IEnumerator SetTrigger()
    {
        // After 8 seconds, syncs the colliders with the bool as it is at that moment, not as it
        // was at the press.
        yield return new WaitForSeconds(8f);
        var state = sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE);
        triggerSprinkler.enabled = state;
        colliders.ForEach((i) => { i.enabled = state; });
    }
}
