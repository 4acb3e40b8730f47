using System.Runtime.CompilerServices;

// The tests reach internal classes such as Assets.Scripts.ExceptionHandler.
[assembly: InternalsVisibleTo("Game.Tests")]
