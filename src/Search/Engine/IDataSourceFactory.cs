/*
 * Builds an IDataSource from a parameters object whose type and meaning are up to each factory.
 */
namespace SyriFen.Search.Engine
{
    public interface IDataSourceFactory
    {
        IDataSource CreateDataSource(object dataSourceParameters);
    }
}
