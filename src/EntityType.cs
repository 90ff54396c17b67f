public enum EntityType
{
    DEFAULT_ENTITY_TYPE
}
