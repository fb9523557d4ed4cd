/*
 * Contract for persistence models: Insert, Update and Delete return an Int32, and Retrieve and the
 * RetrieveALL overloads return an Ldx_DbDataTable, taking optional fields, where and sort text.
 */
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
        Ldx_DbDataTable Retrieve();
        Ldx_DbDataTable RetrieveALL();
        Ldx_DbDataTable RetrieveALL(string fields);
        Ldx_DbDataTable RetrieveALL(String fields, String where);
        Ldx_DbDataTable RetrieveALL(String fields, String where, String sort);
    }   
}
