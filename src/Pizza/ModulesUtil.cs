namespace Talmeria.Modules.Util
{
    // MapEngine, ObjectDamper and ObjectScale import this namespace; nothing in it is used.
}
