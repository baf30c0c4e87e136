/*
 * Print flags for the logo, the QR code and the A4LP logo, plus the logo's width and height.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Domain.Entities;

namespace Controller.Interfaces
{
    public partial class HeaderFooterDTO
    {
        private bool printLogo;

        private bool printQRCode;

        private double widthLogo;

        private double heightLogo;

        private bool printLogoForA4LP;
    }
}
