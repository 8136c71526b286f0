// Stands in for BarcodeScanning.Native.Maui (CameraView): the host plays the camera and hands it the code it reads (Detect).
using Microsoft.Maui.Controls;

namespace BarcodeScanning
{
    public class BarcodeResult
    {
        public string RawValue { get; init; } = "";
    }

    public class OnDetectionFinishedEventArg : EventArgs
    {
        public IReadOnlySet<BarcodeResult> BarcodeResults { get; init; } = new HashSet<BarcodeResult>();
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CameraEnabledProperty = BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);
        public static readonly BindableProperty PauseScanningProperty = BindableProperty.Create(nameof(PauseScanning), typeof(bool), typeof(CameraView), false);

        public bool CameraEnabled { get => (bool)GetValue(CameraEnabledProperty); set => SetValue(CameraEnabledProperty, value); }
        public bool PauseScanning { get => (bool)GetValue(PauseScanningProperty); set => SetValue(PauseScanningProperty, value); }

        public event EventHandler<OnDetectionFinishedEventArg> OnDetectionFinished;

        // The camera sees a barcode: detection is reported while the camera is on and scanning is not paused; false otherwise.
        public bool Detect(string code)
        {
            if (!CameraEnabled || PauseScanning) return false;
            OnDetectionFinished?.Invoke(this, new OnDetectionFinishedEventArg { BarcodeResults = new HashSet<BarcodeResult> { new() { RawValue = code } } });
            return true;
        }
    }
}
