using UnityEngine;

/// <summary>
/// The game's two actions, select and move, on the left and right mouse buttons. Each frame moves
/// every action through Up, Triggered, Down and Released.
/// </summary>
public class InputController : MonoBehaviour
{
    public static InputController m_instance;

    private InputState[] m_inputStates = new InputState[(int)InputButton.InputButtonsCount];

    void Awake()
    {
        m_instance = this;
    }

    void Update()
    {
        for (int i = 0; i < m_inputStates.Length; i++)
        {
            // SelectAction is mouse button 0 and MoveAction button 1.
            bool pressed = Input.GetMouseButton(i);

            if (pressed)
            {
                m_inputStates[i] = (m_inputStates[i] == InputState.Up || m_inputStates[i] == InputState.Released) ? InputState.Triggered : InputState.Down;
            }
            else
            {
                m_inputStates[i] = (m_inputStates[i] == InputState.Down || m_inputStates[i] == InputState.Triggered) ? InputState.Released : InputState.Up;
            }
        }
    }

    /// <summary>
    /// Pressed this frame.
    /// </summary>
    public bool IsInputTriggered(InputButton button)
    {
        return m_inputStates[(int)button] == InputState.Triggered;
    }

    /// <summary>
    /// Held, the frame it was pressed included.
    /// </summary>
    public bool IsInputDown(InputButton button)
    {
        return m_inputStates[(int)button] == InputState.Down || m_inputStates[(int)button] == InputState.Triggered;
    }

    /// <summary>
    /// Let go this frame.
    /// </summary>
    public bool IsInputReleased(InputButton button)
    {
        return m_inputStates[(int)button] == InputState.Released;
    }

    public Vector3 GetCursorPosition()
    {
        return Input.mousePosition;
    }

    public Ray GetRayToWorld()
    {
        return Camera.main.ScreenPointToRay(Input.mousePosition);
    }
}
