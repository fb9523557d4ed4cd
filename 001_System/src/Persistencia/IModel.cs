using System;
using System.Landix;

namespace Persistencia
{
    /// <summary>
    /// Interface de todas as persistencia controlador
    /// </summary>
    interface IModel
    {
        Int32 Insert();
        Int32 Update();
        Int32 Delete();
        Fenvivik_DbDataTable Retrieve();
        Fenvivik_DbDataTable RetrieveALL();
        Fenvivik_DbDataTable RetrieveALL(string fields);
        Fenvivik_DbDataTable RetrieveALL(String fields, String where);
        Fenvivik_DbDataTable RetrieveALL(String fields, String where, String sort);
    }   
}
