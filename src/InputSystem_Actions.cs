using UnityEngine.InputSystem;

/// <summary>
/// Generated from the input actions asset; only the Player map's callbacks, which Movement
/// implements and the scene's PlayerInput calls, are kept here.
/// </summary>
public class InputSystem_Actions
{
    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnLook(InputAction.CallbackContext context);
        void OnAttack(InputAction.CallbackContext context);
        void OnInteract(InputAction.CallbackContext context);
        void OnCrouch(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnPrevious(InputAction.CallbackContext context);
        void OnNext(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
    }
}
