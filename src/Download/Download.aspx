<%@ Page Language="C#" AutoEventWireup="true" Inherits="Download_Download" %>
