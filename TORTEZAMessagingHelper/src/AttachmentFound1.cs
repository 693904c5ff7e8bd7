/*
 * Declares a callback type that takes one untyped object and returns nothing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace TORTEZA.MessagingHelper
{
    public delegate void AttachmentFound1(Object p_obj);
}
