// Stand-in for Android.OS.Bundle (Mono.Android): the saved state an activity is created with.
// LanteTor.Droid's MainActivity only passes it on; the host starts the activity fresh, with none (null).
namespace Android.OS
{
    public class Bundle
    {
    }
}
