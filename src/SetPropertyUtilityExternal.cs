using System.Collections.Generic;

/// <summary>
/// Property setter helper for components outside Unity's UI assembly: stores the value and says
/// whether it changed.
/// </summary>
public static class SetPropertyUtilityExternal
{
    public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
    {
        if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
            return false;

        currentValue = newValue;
        return true;
    }
}
