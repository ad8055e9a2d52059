using System.Runtime.CompilerServices;

// The scene's internal components (seams, render settings, drop squads) are added
// by the host, which stands in for the engine's scene loading.
[assembly: InternalsVisibleTo("Host")]
