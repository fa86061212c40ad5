/*
 * Attack list row that points myWindow at the AttackWindow before running the base setup.
 */
using Torretix.UI;

public class AttackWindowItem : BaseCharactersTransitionWindowItem {

	public override void Setup(EmployeeData data)
	{
		myWindow = SingletonMonoBehaviour<UIManager>.Instance.GetWindow<AttackWindow>();
		base.Setup(data);

	}
}
