/*
 * Runs a five-digit combination lock viewed through its own camera. Each digit wheel scrolls up or
 * down with a short DOTween animation, and the code is checked when a scroll finishes. Initialize
 * requires exactly five sections and a five-character numeric code, seeds each digit from its
 * start value and wires the buttons to ChangeDigit. _digits mirrors each section's Value, and
 * CurrentCode joins them into the string compared with the correct code. On a match the buttons
 * are disabled, the linked door opens and the animator's open flag is set; ResetLock returns each
 * digit to its start value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DigitSection
{
    public Button UpButton;
    public Button DownButton;

    public Text CurrentText;
    public Text NextText;

    [Range(0, 9)]
    public int StartDigit;

    /// <summary>
    /// Runtime state not saved with the scene: the running scroll sequence, the digit's value and
    /// the two labels' resting positions captured in Initialize.
    /// </summary>
    [System.NonSerialized] public Sequence Animation;
    [System.NonSerialized] public int Value;
    [System.NonSerialized] public Vector2 CurrentPosition;
    [System.NonSerialized] public Vector2 NextPosition;
}

public class CodeLock : Interactable
{
    [SerializeField] private GameObject _lockCamera;

    [Header("Code")]
    [SerializeField] private string _correctCode = "81429";

    [Header("Sections")]
    [SerializeField] private DigitSection[] _sections = new DigitSection[5];

    [Header("Animation")]
    [SerializeField] private float _scrollDistance = 65f;
    [SerializeField] private float _scrollDuration = 0.18f;
    [SerializeField] private Ease _scrollEase = Ease.OutCubic;

    private const string AnimatorOpenParam = "Open";

    [Header("Success")]
    [SerializeField] private RoomDoor _door;
    [SerializeField] private Animator _animator;

    /// <summary>
    /// Fixed at five entries, the section count ValidateSetup requires.
    /// </summary>
    private readonly int[] _digits = new int[5];

    private RoomRoot _root;
    private bool _isUnlocked;

    private bool _isInspecting;

    public bool IsUnlocked
    {
        get { return _isUnlocked; }
    }

    public string CurrentCode
    {
        get
        {
            // Example: digits 0, 4, 2, 9, 1 give "04291"; each digit is one character because
            // values stay within 0 to 9.
            string code = "";

            foreach (int value in _digits)
            {
                code += value.ToString();
            }

            return code;
        }
    }
    
    public override void Initialize(RoomRoot root)
    {
        _root = root;

        if (!ValidateSetup())
        {
            // A bad setup disables this component and leaves the buttons unwired.
            enabled = false;
            return;
        }

        for (int i = 0; i < _sections.Length; i++)
        {
            // A copy of the loop variable, so each button lambda captures its own section index.
            int index = i;
            DigitSection section = _sections[i];

            section.Value = section.StartDigit;
            _digits[i] = section.Value;

            section.CurrentPosition = section.CurrentText.rectTransform.anchoredPosition;
            section.NextPosition = section.NextText.rectTransform.anchoredPosition;

            section.CurrentText.text = section.Value.ToString();
            // The next label stays hidden until a scroll needs it.
            section.NextText.text = "";
            section.NextText.gameObject.SetActive(false);

            section.UpButton.onClick.AddListener(() => ChangeDigit(index, 1));
            section.DownButton.onClick.AddListener(() => ChangeDigit(index, -1));
        }
    }

    public override void Interact(Player player)
    {
        if (!IsActive || _isInspecting)
        {
            return;
        }

        EnterInspection();
    }

    private void EnterInspection()
    {
        _isInspecting = true;
        IsActive = false;

        _root.TryEnterInspectionView();
        _lockCamera.gameObject.SetActive(true);
    }

    public void ExitInspection()
    {
        if (!_isInspecting)
        {
            return;
        }

        _isInspecting = false;
        IsActive = true;

        _root.TryExitInspectionView();
        _lockCamera.gameObject.SetActive(false);
    }

    private bool ValidateSetup()
    {
        if (_sections == null || _sections.Length != 5
            || string.IsNullOrEmpty(_correctCode)
            || _correctCode.Length != 5)
        {
            Debug.LogError("CodeLock: requires 5 digits.", this);
            return false;
        }

        foreach (char c in _correctCode)
        {
            // Only the characters '0' to '9' are accepted.
            if (c < '0' || c > '9')
            {
                Debug.LogError("CodeLock: invalid code.", this);
                return false;
            }
        }

        foreach (DigitSection s in _sections)
        {
            if (s == null
                || s.UpButton == null || s.DownButton == null
                || s.CurrentText == null || s.NextText == null)
            {
                Debug.LogError("CodeLock: missing UI reference.", this);
                return false;
            }
        }

        return true;
    }

    public void ChangeDigit(int index, int direction)
    {
        if (_isUnlocked)
        {
            return;
        }

        DigitSection section = _sections[index];

        // A click during a running scroll kills it and snaps the wheel to its settled value; Kill
        // does not run OnComplete, so that intermediate value is never checked.
        section.Animation?.Kill();
        ResetDigitVisual(section);

        _root.PlayLockButtonSound();

        int oldValue = section.Value;
        // Adding 10 keeps the sum non-negative before the modulo: 0 going down gives (0 - 1 + 10)
        // % 10 = 9, and 9 going up gives 20 % 10 = 0.
        int newValue = (oldValue + direction + 10) % 10;

        section.Value = newValue;
        _digits[index] = newValue;
        RectTransform currentRect = section.CurrentText.rectTransform;
        RectTransform nextRect = section.NextText.rectTransform;
        // Going up, the new number starts _scrollDistance above its rest spot and the old one
        // slides the same distance down; going down, the directions swap.
        float offset = direction > 0 ? _scrollDistance : -_scrollDistance;

        section.CurrentText.text = oldValue.ToString();
        section.NextText.text = newValue.ToString();

        currentRect.anchoredPosition = section.CurrentPosition;
        nextRect.anchoredPosition = section.NextPosition + Vector2.up * offset;

        section.NextText.gameObject.SetActive(true);
        // SetUpdate(true) runs the sequence on unscaled time, so it still plays when the time
        // scale is zero.
        section.Animation = DOTween.Sequence().SetUpdate(true);

        section.Animation.Join(
            currentRect
                .DOAnchorPos(section.CurrentPosition + Vector2.down * offset, _scrollDuration)
                .SetEase(_scrollEase));

        section.Animation.Join(
            nextRect
                .DOAnchorPos(section.NextPosition, _scrollDuration)
                .SetEase(_scrollEase));

        // The code is checked only when a scroll completes and the label shows the final value.
        section.Animation.OnComplete(() =>
        {
            ResetDigitVisual(section);
            section.CurrentText.text = section.Value.ToString();
            CheckCode();
        });
    }

    private void ResetDigitVisual(DigitSection section)
    {
        section.CurrentText.rectTransform.anchoredPosition = section.CurrentPosition;
        section.NextText.rectTransform.anchoredPosition = section.NextPosition;

        section.CurrentText.text = section.Value.ToString();
        section.NextText.gameObject.SetActive(false);
    }

    private void CheckCode()
    {
        if (_isUnlocked || CurrentCode != _correctCode)
        {
            return;
        }

        _isUnlocked = true;

        // Every wheel is stopped and settled and its buttons are disabled, so the shown digits
        // stay at the solved code.
        foreach (DigitSection section in _sections)
        {
            section.Animation?.Kill();
            ResetDigitVisual(section);

            section.UpButton.interactable = false;
            section.DownButton.interactable = false;
        }

        OnCodeCorrect();
    }

    private void OnCodeCorrect()
    {
        Debug.Log("CodeLock: Correct code!");
        
        // Opening is one-way here: ResetLock neither closes the door nor clears the animator flag.
        _door.IsOpen = true;
        _animator.SetBool(AnimatorOpenParam, true);

        _root.PlayLockOpendSound();
    }

    public void ResetLock()
    {
        // Clearing the flag lets ChangeDigit and CheckCode act again.
        _isUnlocked = false;

        for (int i = 0; i < _sections.Length; i++)
        {
            DigitSection section = _sections[i];

            section.Animation?.Kill();

            section.Value = section.StartDigit;
            _digits[i] = section.Value;

            ResetDigitVisual(section);
            section.CurrentText.color = Color.white;
            section.CurrentText.rectTransform.localScale = Vector3.one;
            section.UpButton.interactable = true;
            section.DownButton.interactable = true;
        }
    }

    public override void Dispose()
    {
        if (_sections == null)
        {
            return;
        }

        // Running scrolls are killed and every button listener is removed, including those added
        // in Initialize.
        foreach (DigitSection section in _sections)
        {
            if (section == null)
            {
                continue;
            }

            section.Animation?.Kill();

            if (section.UpButton != null)
            {
                section.UpButton.onClick.RemoveAllListeners();
            }

            if (section.DownButton != null)
            {
                section.DownButton.onClick.RemoveAllListeners();
            }
        }
    }

}
