/*
 * Moves and turns the first-person player each frame while it is active: move input drives the
 * CharacterController relative to the body with gravity added, and look input yaws the body and
 * pitches the camera within a limit.
 */
using DrameLor.Framework.Input;
using UnityEngine;

public class PlayerMovment : MonoBehaviour
{
    private Player _root;
    private IInputService _inputService;

    [Header("Movement")]
    [SerializeField] private float _moveSpeed = 3.5f;
    [SerializeField] private float _gravity = -9.81f;

    [Header("Look")]
    [SerializeField] private float _mouseSensitivity = 0.12f;
    [SerializeField] private float _maxLookAngle = 80f;

    private CharacterController _controller => _root.Controller;

    private Cinemachine.CinemachineVirtualCamera _playerCamera => _root.PlayerCam;

    private float _verticalVelocity;
    private float _cameraPitch;

    public void Initialize(Player root, IInputService inputService)
    {
        _root = root;
        _inputService = inputService;
    }

    private void Update()
    {
        if (_root.IsActive == false)
            return;

        HandleMovement();
        HandleLook();
    }

    private void HandleMovement()
    {
        Vector2 moveInput = _inputService.Move;

        Vector3 move = _root.transform.right * moveInput.x + _root.transform.forward * moveInput.y;
        // Clamping stops diagonal input from being faster: input (1,1) gives a length of about
        // 1.41, which is cut to 1.
        move = Vector3.ClampMagnitude(move, 1f);

        // While grounded, a falling speed is reset to -2 so it does not keep growing, and the
        // small downward push keeps the controller against the ground.
        if (_controller.isGrounded && _verticalVelocity < 0)
        {
            _verticalVelocity = -2f;
        }

        _verticalVelocity += _gravity * Time.deltaTime;

        Vector3 velocity = move * _moveSpeed + Vector3.up * _verticalVelocity;

        _controller.Move(velocity * Time.deltaTime);

        // A threshold of 0.01 on the squared length means a move length above 0.1.
        bool isWalking = move.sqrMagnitude > 0.01f && _controller.isGrounded;
        _root.PlayStepSound(isWalking);
    }

    private void HandleLook()
    {
        Vector2 look = _inputService.Look * _mouseSensitivity;

        _root.transform.Rotate(Vector3.up * look.x);

        // Subtracting look.y makes upward input tilt the camera up; with the default 80 the pitch
        // stays between -80 and 80 degrees.
        _cameraPitch = Mathf.Clamp(_cameraPitch - look.y, -_maxLookAngle, _maxLookAngle);
        _playerCamera.transform.localRotation = Quaternion.Euler(_cameraPitch, 0f, 0f);
    }
}
