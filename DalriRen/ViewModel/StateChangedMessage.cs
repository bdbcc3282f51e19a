/*
 * A message object carrying optional text; the parameterless constructor leaves Message null.
 */
namespace DalriRen.ViewModel
{
    class StateChangedMessage
    {
        public StateChangedMessage()
        {
        }

        public StateChangedMessage(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
