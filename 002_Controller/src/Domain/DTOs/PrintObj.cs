/*
 * Text placed at a row and column with a width; data is the only public field and starts null.
 */
using System.Collections.Generic;

namespace Domain.DTOs
{
    public class PrintObj
    {
        private int row;
        private int column;
        private int width;
        private string text;

        public List<string> data;
    }
}
