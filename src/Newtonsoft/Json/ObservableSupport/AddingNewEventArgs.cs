/*
 * Carries the object being added; with the parameterless constructor, NewObject can be set
 * afterwards.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs
    {
        public AddingNewEventArgs()
        {
        }

        public AddingNewEventArgs(object newObject)
        {
            NewObject = newObject;
        }

        public object NewObject { get; set; }
    }
}
