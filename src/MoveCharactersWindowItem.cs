/*
 * A list item that binds to the MoveCharactersWindow before base setup runs.
 */
using Torretix.UI;

public class MoveCharactersWindowItem : BaseCharactersTransitionWindowItem {
    public override void Setup(EmployeeData data) {
        myWindow = SingletonMonoBehaviour<Torretix.UI.UIManager>.Instance.GetWindow<MoveCharactersWindow>();

        base.Setup(data);
    }
}
