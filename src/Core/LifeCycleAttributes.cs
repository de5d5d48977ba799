using System;

/// <summary>
/// A static method run once on the home thread when the game first starts.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class InitOnFirstStartHomeThreadAttribute : Attribute
{
}

/// <summary>
/// A static method run when the application quits.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class OnQuitAttribute : Attribute
{
}

/// <summary>
/// A static method run when the application goes to the background.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class onApplicationSuspendAttribute : Attribute
{
}

/// <summary>
/// A static method run when the application comes back from the background.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class OnApplicationResumeAttribute : Attribute
{
}
