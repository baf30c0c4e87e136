using System;
using System.IO;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using static Infrastructure.DBContext.DBGateway;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Master photos in the Images table (columns of ImagesEntity), one row per master code and
    /// variant; the variant is kept in RecordType.
    /// </summary>
    public class ImageRepository : IImageRepository
    {
        private readonly IMasterDbContext oDbcontext;
        private static readonly string ImagesTable = MasterDbContext.TableNameOf(typeof(ImagesEntity));

        public ImageRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private sealed class ImageRow
        {
            public byte[] ImageData { get; set; }
            public string ImageName { get; set; }
        }

        public bool imageExistsInDB(int code, short variant)
        {
            return SqlScalar<int>(oDbcontext, "SELECT COUNT(*) FROM " + ImagesTable + " WHERE Code = " + Param(0) + " AND RecordType = " + Param(1), code, variant) > 0;
        }

        public bool saveImageInDatabase(int code, short variant, byte[] image, string fileName)
        {
            if (image == null || image.Length == 0) return false;
            try
            {
                deleteImageFromDatabase(code, variant);
                SqlExec(oDbcontext, "INSERT INTO " + ImagesTable + " (RecordType, Code, ImageData, ImageName, IsDefault) VALUES (" + Param(0) + ", " + Param(1) + ", " + Param(2) + ", " + Param(3) + ", " + Param(4) + ")",
                    variant, code, image, fileName ?? string.Empty, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string loadImageToTempFile(int code, short variant, string fileName = null)
        {
            var row = SqlScalar<ImageRow>(oDbcontext, "SELECT ImageData, ImageName FROM " + ImagesTable + " WHERE Code = " + Param(0) + " AND RecordType = " + Param(1), code, variant);
            if (row?.ImageData == null || row.ImageData.Length == 0) return null;
            string name = !string.IsNullOrEmpty(fileName) ? fileName
                : !string.IsNullOrEmpty(row.ImageName) ? Path.GetFileName(row.ImageName)
                : code + "_" + variant + ".jpg";
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(path, row.ImageData);
            return path;
        }

        public void deleteImageFromDatabase(int code, short variant)
        {
            SqlExec(oDbcontext, "DELETE FROM " + ImagesTable + " WHERE Code = " + Param(0) + " AND RecordType = " + Param(1), code, variant);
        }
    }
}
