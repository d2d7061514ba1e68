/// <summary>
/// Generic void callback types taking zero to three arguments.
/// </summary>
public delegate void Delegate();

public delegate void Delegate<T>(T arg1);

public delegate void Delegate<T, U>(T arg1, U arg2);

public delegate void Delegate<T, U, V>(T arg1, U arg2, V arg3);
