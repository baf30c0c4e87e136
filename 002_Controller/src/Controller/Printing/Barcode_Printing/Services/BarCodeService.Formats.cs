using System;
using System.IO;
using Domain.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Printing.Barcode_Printing.Services
{
    /// <summary>
    /// Barcode label formats as the screens edit them: a stored format (BarcodePrintFormatEntity) keeps its
    /// settings (BCPrintFormatDTO) as JSON in Formatstring under its name.
    /// </summary>
    public partial class BarCodeService
    {
        private static BCPrintFormatDTO toFormatDto(BarcodePrintFormatEntity entity)
        {
            if (entity == null) return null;
            var dto = string.IsNullOrWhiteSpace(entity.Formatstring)
                ? new BCPrintFormatDTO { FormatNotConfigured = true }
                : JsonConvert.DeserializeObject<BCPrintFormatDTO>(entity.Formatstring, JsonSettings) ?? new BCPrintFormatDTO { FormatNotConfigured = true };
            dto.FormatName = entity.Formatname;
            return dto;
        }

        private static BarcodePrintFormatEntity toFormatEntity(BCPrintFormatDTO dto)
            => new BarcodePrintFormatEntity
            {
                Formatname = (dto.FormatName ?? string.Empty).Trim(),
                Formatstring = JsonConvert.SerializeObject(dto, JsonSettings),
            };

        /// <summary>The template of a new format: default paper and label settings, not configured yet.</summary>
        public BCPrintFormatDTO getDefaultFormat(string formatName)
            => new BCPrintFormatDTO { FormatName = formatName, FormatNotConfigured = true };

        public bool formatExists(string formatName) => Repo.formatExists((formatName ?? string.Empty).Trim());

        /// <summary>
        /// Saves a format: operation 1 creates it (its name must be new), 2 modifies the format stored under
        /// originalName, renaming it when the name changed (the new name must be free). False with the reason
        /// otherwise.
        /// </summary>
        public bool saveFormat(BCPrintFormatDTO format, int operation, string originalName, out string message)
        {
            message = "";
            string name = (format?.FormatName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                message = "Please enter a format name.";
                return false;
            }
            try
            {
                bool renamed = operation == 2 && !string.IsNullOrWhiteSpace(originalName)
                    && !string.Equals(originalName.Trim(), name, StringComparison.OrdinalIgnoreCase);
                if ((operation == 1 || renamed) && Repo.formatExists(name))
                {
                    message = "Format '" + name + "' already exists.";
                    return false;
                }
                if (renamed && Repo.formatExists(originalName.Trim()))
                    Repo.renameFormat(originalName.Trim(), name);
                Repo.saveFormat(toFormatEntity(format));
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>Writes a stored format's settings to a file (JSON) for another company; false with the reason.</summary>
        public bool exportFormatToFile(string formatName, string path, out string errMsg)
        {
            errMsg = "";
            try
            {
                BCPrintFormatDTO dto = loadFormat(formatName);
                if (dto == null)
                {
                    errMsg = "Format '" + formatName + "' not found.";
                    return false;
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(dto, JsonSettings));
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>Reads a format written by exportFormatToFile; null with the reason when the file holds none.</summary>
        public BCPrintFormatDTO readFormatFromFile(string path, out string errMsg)
        {
            errMsg = "";
            try
            {
                var dto = JsonConvert.DeserializeObject<BCPrintFormatDTO>(File.ReadAllText(path), JsonSettings);
                if (dto == null || string.IsNullOrWhiteSpace(dto.FormatName))
                {
                    errMsg = "The file does not hold a barcode format.";
                    return null;
                }
                return dto;
            }
            catch (Exception ex)
            {
                errMsg = "The file does not hold a barcode format: " + ex.Message;
                return null;
            }
        }

        /// <summary>Stores an imported format under its name, replacing a format of that name.</summary>
        public bool importFormat(BCPrintFormatDTO format, out string errMsg)
        {
            errMsg = "";
            try
            {
                Repo.saveFormat(toFormatEntity(format));
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
