using System;
using Domain.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>Config record type of the document copy titles (DocCopyType saves with it).</summary>
        private const short COPY_TITLE_RECTYPE = 22;

        /// <summary>
        /// The copy titles of a document (report id): the config record of that id keeps the five
        /// titles (1st .. 5th-and-above copy) as a JSON array. Titles not stored come back empty, and
        /// the screens then show their defaults.
        /// </summary>
        public CopyTitleDTO loadCopyTitleConfiguration(short repId)
        {
            var dto = new CopyTitleDTO { rectype = COPY_TITLE_RECTYPE, type = repId };
            ConfigEntity entity = printRepository.getCopyTitleConfig(repId);
            if (string.IsNullOrWhiteSpace(entity?.Value)) return dto;
            string[] titles = JsonConvert.DeserializeObject<string[]>(entity.Value) ?? new string[0];
            string at(int i) => i < titles.Length ? titles[i] ?? "" : "";
            dto.title1 = at(0); dto.title2 = at(1); dto.title3 = at(2); dto.title4 = at(3); dto.title5 = at(4);
            return dto;
        }

        /// <summary>Saves a document's copy titles as its config record; false when the save fails.</summary>
        public bool saveDocCopyConfiguration(CopyTitleDTO dto)
        {
            try
            {
                printRepository.saveDocCopyConfiguration(new ConfigEntity
                {
                    RecType = dto.rectype == 0 ? COPY_TITLE_RECTYPE : (short)dto.rectype,
                    Code = dto.type,
                    Value = JsonConvert.SerializeObject(new[] { dto.title1, dto.title2, dto.title3, dto.title4, dto.title5 }),
                });
                return true;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("PrintingService.saveDocCopyConfiguration", ex.Message, ex);
                return false;
            }
        }
    }
}
