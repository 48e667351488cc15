// Stands in for the ExposeProperty editor helper attribute: marks a property for the inspector; no
// effect at run time.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposeProperty : Attribute
{
}
