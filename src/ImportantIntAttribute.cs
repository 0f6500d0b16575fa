/*
 * Attribute that carries an optional unit label and an integer step size for an int field, set
 * through four constructor overloads.
 */
using UnityEngine;

public class ImportantIntAttribute : PropertyAttribute
{
    public readonly string unit;
    public readonly int stepSize;

    public ImportantIntAttribute()
    {
        this.stepSize = 1;
    }
    public ImportantIntAttribute(int stepSize)
    {
        this.stepSize = stepSize;
    }
    /// <summary>
    /// Leaves stepSize at the int default 0 and unit at null.
    /// </summary>
    public ImportantIntAttribute(string unit)
    {
        this.unit = unit;
    }
    public ImportantIntAttribute(string unit, int stepSize)
    {
        this.unit = unit;
        this.stepSize = stepSize;
    }
}
