namespace SyriFen.Search.Engine
{
}
