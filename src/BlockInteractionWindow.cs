/// <summary>
/// A window that freezes game time and calls the camera controller's BlockInteraction when opened,
/// then unfreezes time and calls AllowInteraction when closed. Each step is skipped if that manager
/// has no instance.
/// </summary>
public class BlockInteractionWindow : Torretix.UI.Window
{
    public override void Open() {
        base.Open();

        if (TimeManager.DoesInstanceExist()) {
            TimeManager.FreezeTime();
        }

        if( SingletonMonoBehaviour<CameraController>.DoesInstanceExist() ) {
            SingletonMonoBehaviour<CameraController>.Instance.BlockInteraction(false);
        }
    }

    public override void Close()
    {
        base.Close();

        if( TimeManager.DoesInstanceExist() ) {
            TimeManager.UnfreezeTime();
        }

        if( SingletonMonoBehaviour<CameraController>.DoesInstanceExist() ) {
            SingletonMonoBehaviour<CameraController>.Instance.AllowInteraction(false);
        }
    }
}
