/*
 * Wraps a bool that calls OnToggle with the new value only when a set actually changes it;
 * SetValueNoEvent changes it without the callback.
 */
namespace Renbelia.Allatec.Vault.Shared.Utility;

public class BoolContainer
{
    private bool value_backing;


    public Action<bool> OnToggle { get; set; }

    public bool Value
    {
        get => value_backing;
        set
        {
            var prev_value = value_backing;
            value_backing = value;

            if(prev_value != value && OnToggle != null)
            {
                OnToggle(value);
            }
        }
    }

    public void SetValueNoEvent(bool value)
    {
        value_backing = value;
    }
}
