/*
 * Converts between data objects of type T and presentation objects of type K.
 */
namespace Torravan.Data.Adapters
{
    public interface IDataAdapter<T, K>
    {

        K ConvertToPresentation(T dataObj);

        void UpdateToDataObj(K presentationObject, ref T dataObj);

        T ConverttoDataObject(K presentationObject);
    }
}
