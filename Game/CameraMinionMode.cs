/*
 * Moves the main camera to a fixed pose that depends on whether this instance is the network
 * server or a client. It then lets the player click a minion to follow it. minionMode has three
 * states: 0 ignores clicks, 1 waits for a click and 2 means a target is held. setMinionMode and
 * exitMinionMode move between them. LateUpdate trails the target with damped yaw and height, and
 * exitMinionMode restores the pose captured in Start.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
[Serializable]
public class CameraMinionMode : MonoBehaviour
{
    public GUISkin mySkin;
    
    public Transform target;
    
    public float distance;
    
    public float height;
    
    public float heightDamping;
    
    public float rotationDamping;
    
    private object initialPosition;
    
    private object initialRotation;
    
    public int minionMode;
    
    public CameraMinionMode()
    {
        this.distance = 10f;
        this.height = 5f;
        this.heightDamping = 2f;
        this.rotationDamping = 3f;
    }
    
    public void Awake()
    {
        // Neither branch runs when there is no network session, leaving the camera where the scene
        // put it.
        if (Network.isServer)
        {
            Camera.main.transform.position = new Vector3(-15, 140, -32);
            Camera.main.transform.rotation = new Quaternion(0.4f, 0.3f, -0.1f, 0.9f);
        }
        else
        {
            if (Network.isClient)
            {
                Camera.main.transform.position = new Vector3(215, 140, 232);
                Camera.main.transform.rotation = new Quaternion(-0.1f, 0.9f, -0.4f, -0.3f);
                return;
            }
            return;
        }
    }
    
    public void Start()
    {
        // Stored boxed, so exitMinionMode must not run before Start. Awake runs first, so if this
        // sits on the main camera the network pose is what gets saved.
        this.initialPosition = this.transform.position;
        this.initialRotation = this.transform.rotation;
    }
    
    public void Update()
    {
        // Any nonzero mode accepts clicks, so in mode 2 a new click on a minion switches targets;
        // a click that misses keeps the current one.
        if (this.minionMode != 0 && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = default(RaycastHit);
            if (Physics.Raycast(ray, out hit) && hit.transform.tag == "Minion")
            {
                this.target = hit.transform;
                this.minionMode = 2;
            }
        }
    }
    
    public virtual void setMinionMode()
    {
        this.minionMode = 1;
    }
    
    public virtual void exitMinionMode()
    {
        this.target = null;
        this.transform.position = (Vector3) this.initialPosition;
        this.transform.rotation = (Quaternion) this.initialRotation;
        this.minionMode = 0;
    }
    
    public void LateUpdate()
    {
        if (!this.target)
        {
            return;
        }
        float targetRotationAngle = this.target.eulerAngles.y;
        float targetHeight = this.target.position.y + this.height;
        float currentRotationAngle = this.transform.eulerAngles.y;
        float currentHeight = this.transform.position.y;
        // The blend factor is damping times frame time: with rotationDamping 3 and a 0.02 s frame,
        // each frame closes 6% of the remaining yaw gap.
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, targetRotationAngle, this.rotationDamping * Time.deltaTime);
        currentHeight = Mathf.Lerp(currentHeight, targetHeight, this.heightDamping * Time.deltaTime);
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
        this.transform.position = this.target.position;
        this.transform.position -= currentRotation * Vector3.forward * this.distance;
        Vector3 position = this.transform.position;
        position.y = currentHeight;
        this.transform.position = position;
        this.transform.LookAt(this.target);
    }
    
    public void Main()
    { }
}
