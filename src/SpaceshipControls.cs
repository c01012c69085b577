/*
 * Steers the attached Spaceship every frame by tilting the device sideways.
 */
using UnityEngine;

[RequireComponent(typeof(Spaceship))]
public class SpaceshipControls : MonoBehaviour
{
    private Spaceship spaceship;
    
    public SpaceshipControls()
    {
    }
    
    private void Awake()
    {
        this.spaceship = this.GetComponent<Spaceship>();
    }
    
    public void Update()
    {
        // An x tilt of 0.2 gives 0.6, and past about ±0.33 the target stays at ±1.
        this.spaceship.TargetHorizontalVelocity = Mathf.Clamp(Input.acceleration.x * 3f, -1f, 1f);
    }
}
