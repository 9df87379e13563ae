/// <summary>
/// Callback type that takes all its arguments as one untyped object array and returns nothing.
/// </summary>
public delegate void Delegate(object[] parameters);
