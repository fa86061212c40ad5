/*
 * Edits an ExperiencedProperty through a fixed set of toggle and text fields. Setup copies each
 * property value into its field with Apply as the change callback, and isSetting makes Apply
 * ignore any call made while the fields are still being filled. Apply parses every field back into
 * the property. CheckToggles then shows or hides fields according to the randomized, experienced
 * and fatigue flags.
 */
using UnityEngine;

public class WorldEditorExperiencedPropertyWindow : BlockInteractionWindow
{
	[SerializeField] private UIToggleField experienced;
	[SerializeField] private UIToggleField randomized;
	[SerializeField] private UIToggleField fatigued;
	[SerializeField] private UIToggleField multiply;
	[SerializeField] private UIEditableField minInitialValue;
	[SerializeField] private UIEditableField maxInitialValue;
	[SerializeField] private UIEditableField initialValue;
	[SerializeField] private UIEditableField maxLevel;
	[SerializeField] private UIEditableField rounding;
	[SerializeField] private UIEditableField statsDelta;
	[SerializeField] private UIEditableField firstLevelUpExperince;
	[SerializeField] private UIEditableField nextLevelUpCoefficient;
	[SerializeField] private UIEditableField fatigueCoefficient;
	[SerializeField] private UIEditableField experience;
	[SerializeField] private UIEditableField currentLevel;

	private ExperiencedProperty prop;
	/// <summary>
	/// True only inside Setup, so Apply never writes back fields that are only partly set up.
	/// </summary>
	private bool isSetting;

	public void Setup(ExperiencedProperty property)
	{
		isSetting = true;
		prop = property;
		experienced.Setup("IsExperienced?", prop.experienced, Apply);
		randomized.Setup("IsRandomized?", prop.randomized, Apply);
		fatigued.Setup("IsFatigued?", prop.fatigue, Apply);
		multiply.Setup("UseMultiply", prop.multiply, Apply);
		minInitialValue.Setup("minInitialValue", prop.minInitialValue.ToString(), Apply);
		maxInitialValue.Setup("maxInitialValue", prop.maxInitialValue.ToString(), Apply);
		initialValue.Setup("initialValue", prop.initialValue.ToString(), Apply);
		maxLevel.Setup("maxLevel", prop.maxLevel.ToString(), Apply);
		rounding.Setup("rounding", prop.rounding.ToString(), Apply);
		statsDelta.Setup("statsDelta", prop.levelUpStatsGrow.ToString(), Apply);
		firstLevelUpExperince.Setup("firstLevelUpExperince", prop.initialLevelExperienceCap.ToString(), Apply);
		nextLevelUpCoefficient.Setup("nextLevelUpCoefficient", prop.nextLevelExperienceCoefficient.ToString(), Apply);
		fatigueCoefficient.Setup("fatigueCoefficient", prop.fatigueCoefficient.ToString(), Apply);

		currentLevel.Setup("currentLevel", prop.currentLevel.ToString(), Apply);
		experience.Setup("experience", prop.experience.ToString(), Apply);

		CheckToggles();
		isSetting = false;
	}

	/// <summary>
	/// randomized swaps the single initial value for a min/max pair; experienced shows the level-up
	/// fields; fatigue shows its coefficient. currentLevel, experience and rounding are always
	/// visible.
	/// </summary>
	private void CheckToggles()
	{
		initialValue.gameObject.SetActive(!prop.randomized);
		minInitialValue.gameObject.SetActive(prop.randomized);
		maxInitialValue.gameObject.SetActive(prop.randomized);

		multiply.gameObject.SetActive(prop.experienced);
		maxLevel.gameObject.SetActive(prop.experienced);
		statsDelta.gameObject.SetActive(prop.experienced);
		firstLevelUpExperince.gameObject.SetActive(prop.experienced);
		nextLevelUpCoefficient.gameObject.SetActive(prop.experienced);
		
		fatigueCoefficient.gameObject.SetActive(prop.fatigue);
	}

	/// <summary>
	/// float.Parse and int.Parse use the current culture and throw FormatException on text such as
	/// "" or "abc". Properties assigned before the failing field keep their new values. maxLevel
	/// and rounding instead fall back to 1, so "x" gives 1.
	/// </summary>
	public void Apply()
	{
		if(isSetting)
			return;

		prop.experienced = experienced.GetValue();
		prop.randomized = randomized.GetValue();
		prop.fatigue = fatigued.GetValue();
		prop.multiply = multiply.GetValue();
		prop.minInitialValue = float.Parse(minInitialValue.GetValue());
		prop.maxInitialValue = float.Parse(maxInitialValue.GetValue());
		prop.initialValue = float.Parse(initialValue.GetValue());
		prop.fatigueCoefficient = float.Parse(fatigueCoefficient.GetValue());
		prop.nextLevelExperienceCoefficient = float.Parse(nextLevelUpCoefficient.GetValue());
		prop.levelUpStatsGrow = float.Parse(statsDelta.GetValue());
		prop.initialLevelExperienceCap = float.Parse(firstLevelUpExperince.GetValue());
		prop.currentLevel = int.Parse(currentLevel.GetValue());
		prop.experience = float.Parse(experience.GetValue());
		
		// Writes the parsed experience back into its field, so "2.50" is shown as "2.5".
		experience.Setup("experience", prop.experience.ToString(), Apply);

		int val;
		prop.maxLevel = int.TryParse(maxLevel.GetValue(), out val) ? val : 1;
		prop.rounding = int.TryParse(rounding.GetValue(), out val) ? val : 1;

		// Runs after all values are assigned, so the randomizing sees the new min and max; no
		// field other than experience is refreshed from the property afterwards.
		if (prop.randomized)
			prop.SilentRandomize();

		CheckToggles();
	}
}
