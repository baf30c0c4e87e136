/*
 * Declares Barcode_DataConverter with a private id list that is null until assigned, and a private
 * constant HfcConstant of 40.
 */
using Controller.DTOs;
using Controller.Printing.Barcode_Printing.Interfaces;
using Controller.Printing.DTOs;
using CrossCutting;
using Domain.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;



namespace Controller.Printing.Services
{
    public class Barcode_DataConverter
    {
        private List<int> idList;

        private const int HfcConstant = 40;
    }
}
