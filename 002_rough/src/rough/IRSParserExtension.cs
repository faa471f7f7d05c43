/*
 * Combines the variable, array and function lookup contracts and adds setParser to receive the
 * owning Parser.
 */
namespace rough
{
    interface IRSParserExtension : IRSExtension,IRSVarExtension,IRSArrayExtension,IRSFunctionExtension
    {
        void setParser(Parser parser);
    }
}
