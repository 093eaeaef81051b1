// Stand-in for the Google Analytics V4 plugin's EventHitBuilder (plugin not in the repository):
// collects an event's category, action, label and value.
public class EventHitBuilder
{
	string category, action, label;
	long value;

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		category = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		action = eventAction;
		return this;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		label = eventLabel;
		return this;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		value = eventValue;
		return this;
	}

	public override string ToString()
	{
		return "category=" + category + " action=" + action + " label=" + label + " value=" + value;
	}
}
