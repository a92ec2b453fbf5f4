/*
 * Switches the car between driving and non-driving states by toggling its engine script, placer
 * flag, rigidbody physics, engine audio and a list of extra objects together. Enable and Disable
 * are near mirror operations. Start only puts the rigidbody to sleep, so the car stays still until
 * Enable makes it non-kinematic.
 */
using System.Collections.Generic;
using UnityEngine;

public class DriveModeSettings : MonoBehaviour
{
    public Rigidbody _rigidbody;
    public CarEngine _carEngine;
    public Transform _defaultTransform;
    public PlaceCarOnPlaneByCam _carPlacer;
    public GameObject _boxCollider;
    public GameObject _wheelColliderGroup;
    public List<GameObject> allObjects;

    public void SetAllObjectsActive(bool isOn)
    {
        foreach (var item in allObjects)
        {
            item.SetActive(isOn);
        }
    }

    public void Start()
    {
        _rigidbody.Sleep();
    }

    public void Enable()
    {
        _carEngine.enabled = true;
        _carPlacer.isDriveMode = true;
        SetAllObjectsActive(true);
        _rigidbody.isKinematic = false;
        _carEngine.GetMainAudioSource().Play();
    }

    public void Disable()
    {
        // Making the body kinematic freezes it so physics stops moving the car.
        _rigidbody.isKinematic = true;
        _carEngine.enabled = false;
        _carPlacer.isDriveMode = false;
        // Volume is zeroed here, but Enable only calls Play and does not restore it.
        _carEngine.GetMainAudioSource().volume = 0f;
        _carEngine.GetMainAudioSource().Stop();
        SetAllObjectsActive(false);
    }
}
