using UnityEngine;

// This is just an example controller, simulating a wheel by simply rotating it
public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Lifts Unity's default spin cap so the wheel can keep speeding up. The motion value below
        // divides by this same 100.
        m_Rigidbody.maxAngularVelocity = 100;
    }


    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Pass the spinning value to the motion vector shader,
        // so that our motion vector camera can pick it up.
        float s = -m_Rigidbody.angularVelocity.x / 100;

        // At 100 rad/s s is -1 and is clamped to -0.25, so every speed above 25 rad/s sends the
        // same value.
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(s, -0.25f, 0.25f));
    }

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
