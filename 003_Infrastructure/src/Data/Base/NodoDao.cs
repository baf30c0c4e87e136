/*
 * Turns a comma-separated list of ids into a single query that returns the matching Nodo rows.
 */
using Domain;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Data.Base
{
    public class NodoDao
    {
        public List<Nodo> BuscarNodosporId(string ids) 
        {
            // "3,7,12" becomes [3, 7, 12]; any piece that is not an integer, including an empty
            // one from "3,,7", throws FormatException.
            var idsLista = ids.Split(',').Select(int.Parse).ToList();

            using (Contexto contexto = new Contexto())
            {
                return contexto.Nodos.Where(n => idsLista.Contains(n.Id)).ToList();
            }
        } 
    }
}
