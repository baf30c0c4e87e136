using System.Collections.Generic;
using System.Linq;

namespace Controller.DTOs
{
    /// <summary>
    /// ItemSerialNoInput is another name for an ItemSerialNoInputDTO: it carries the same members,
    /// but its serial lists hold ItemSerialNoDetail rows, as the screens and the master repository that take it expect.
    /// </summary>
    public partial class ItemSerialNoInput : ItemSerialNoInputDTO
    {
        public new List<ItemSerialNoDetail> ItemSerialNoArr { get { return serialNoDetails; } set { serialNoDetails = value; } }
        public new List<ItemSerialNoDetail> LastSerialNo { get; set; }

        /// <summary>An input holding the values of the given one, for the members that take an ItemSerialNoInput.</summary>
        public static ItemSerialNoInput From(ItemSerialNoInputDTO dto)
        {
            var input = copyOf<ItemSerialNoInput, ItemSerialNoInputDTO>(dto);
            input.ItemSerialNoArr = dto.ItemSerialNoArr?.Select(copyOf<ItemSerialNoDetail, ItemSerialNoDataDTO>).ToList();
            input.LastSerialNo = dto.LastSerialNo?.Select(copyOf<ItemSerialNoDetail, ItemSerialNoDataDTO>).ToList();
            return input;
        }

        private static T copyOf<T, TBase>(TBase source) where T : TBase, new()
        {
            var copy = new T();
            foreach (var p in typeof(TBase).GetProperties()) p.SetValue(copy, p.GetValue(source));
            return copy;
        }
    }
}
