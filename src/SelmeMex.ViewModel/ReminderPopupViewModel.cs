/*
 * Holds one reminder or information popup: employee id, message, heading, and an optional image
 * given as bytes or loaded from a local path. HasImage and HasText pick whether the image or the
 * text is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelmeMex.Common.Enums;

namespace SelmeMex.ViewModel;

public partial class ReminderPopupViewModel : ViewModelBase
{
    public ReminderPopupViewModel(
        long empId,
        string message,
        InfoType statusType,
        string? localImagePath = null,
        byte[]? imageBytes = null,
        string? title = null)
    {
        EmpId = empId;
        Message = message;
        StatusType = statusType;
        LocalImagePath = localImagePath;
        ImageBytes = imageBytes;
        // An explicit title wins; otherwise the heading follows the status type, and any type
        // other than Reminder or Important shows "Unknown".
        DisplayText = title ?? statusType switch
        {
            InfoType.Reminder => "Reminder",
            InfoType.Important => "Information",
            _ => "Unknown"
        };

        // Pre-load local image into ImageBytes when no image bytes are provided
        if (ImageBytes == null && !string.IsNullOrEmpty(localImagePath) && File.Exists(localImagePath))
        {
            // If the read fails, ImageBytes stays null, so HasText stays true and the message is
            // shown instead.
            try { ImageBytes = File.ReadAllBytes(localImagePath); } catch (IOException) { }
        }
    }

    [ObservableProperty] private long empId;

    [ObservableProperty]
    private string message = string.Empty;

    [ObservableProperty]
    private string displayText = string.Empty;

    public InfoType StatusType { get; }

    [ObservableProperty] private string? localImagePath;
    [ObservableProperty] private byte[]? imageBytes;

    public bool HasImage => ImageBytes is { Length: > 0 };
    public bool HasText => !HasImage;

    /// <summary>
    /// HasImage and HasText are computed, so without these notifications their bindings would not
    /// refresh when the image changes later.
    /// </summary>
    partial void OnImageBytesChanged(byte[]? value)
    {
        OnPropertyChanged(nameof(HasImage));
        OnPropertyChanged(nameof(HasText));
    }
}
