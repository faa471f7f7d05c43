namespace rough.introspection
{
}
