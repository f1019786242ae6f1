/*
 * Contract for a source of documents: after Init or InitSTA with folder names, GetNextDoc and
 * Rewind move through documents whose name, dates, text and fields are read from the Doc
 * properties, and Close releases the source.
 */
using System;

namespace SyriFen.Search.Engine
{
    public interface IDataSource
    {
        string DocName 
        {
            get;
        }
        string DocDisplayName 
        {
            get;
        }
        DateTime DocModifiedDate 
        {
            get;
        }
        DateTime DocCreatedDate 
        {
            get;
        }
        string DocText
        {
            get;
        }
        string DocFields
        {
            get;
        }
        int GetNextDoc();
        int Rewind();

        object GetDocumentFromID(string ID,string info);
        object AssociateDocumentToItem(object doc,object item,int score);

        bool Init(string[] folders);
        bool InitSTA(string[] folders);

        bool AllowConcurrentAccess
        {
            get;
        }

        void Close();
    }
}
