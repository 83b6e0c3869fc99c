/*
 * Watches for the exit input while the boiler is inspected and tells the boiler to leave
 * inspection. Boiler toggles IsActive, and Initialize supplies the input service.
 */
using UnityEngine;
using DrameLor.Framework.Input;

public class BoilerInspectionController : MonoBehaviour
{
    private const string ExitAction = "Exit";

    [Header("References")]
    [SerializeField] private Boiler _boiler;

    private IInputService _input;
    private bool _isActive;

    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;
        }
    }

    public void Initialize(IInputService inputService)
    {
        _input = inputService;
        _isActive = false;
    }

    private void Update()
    {
        if (_input == null || !_isActive)
        {
            return;
        }

        if (_input.WasPressedThisFrame(ExitAction))
        {
            _boiler.ExitInspection();
        }
    }

    private void OnDisable()
    {
        // Disabling turns it off, so after re-enabling it stays idle until Boiler sets IsActive
        // again.
        _isActive = false;
    }
}
