namespace DiagProtocol
{
    // Interface that is passed to serialisable objects and used to access/load/save property values according to their meta-data.
    public interface I_Serialiser
    {
        /// <summary>
        /// Handles a single property, identified by name, on each call.
        /// </summary>
        void Process(I_Serialable theObj, string propName);

    }
}
