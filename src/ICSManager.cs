/*
 * Shares the connection of an active TAP adapter with a Wi-Fi hotspot adapter whose name contains
 * DorleZa. EnableInternetSharing first finds both adapters by description, name and Up status. It
 * then gives the hotspot a static address with netsh and restarts the SharedAccess service through
 * PowerShell. Finally it uses the HNetCfg.HNetShare COM object to make the TAP connection the
 * public side of sharing and the hotspot the private side. The steps run strictly in order, each
 * external process is waited on, and every failure ends in one error message box.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

namespace TelraNor
{
    /// <summary>
    /// Класс для настройки Internet Connection Sharing (ICS) между адаптером TAP-Windows и Wi-Fi.
    /// </summary>
    public class ICSManager
    {
        /// <summary>
        /// Включает Internet Connection Sharing для раздачи VPN-подключения через точку доступа Wi-Fi.
        /// </summary>
        public void EnableInternetSharing()
        {
            // Every failure, including the explicit throws below, is caught here, so the method
            // never throws to its caller and reports only through message boxes.
            try
            {
                // Получаем все сетевые интерфейсы
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Ищем TAP-адаптер и Wi-Fi
                string tapAdapterName = networkInterfaces
                    .FirstOrDefault(adapter => adapter.Description.Contains("TAP", StringComparison.OrdinalIgnoreCase) &&
                                               adapter.OperationalStatus == OperationalStatus.Up)?.Name;

                // "Wi-Fi" and "Wireless" are matched case-sensitively but "Virtual" ignores case,
                // and the connection name must contain DorleZa exactly; the first Up match wins.
                string wifiHotspotName = networkInterfaces
                    .FirstOrDefault(adapter => (adapter.Description.Contains("Wi-Fi") || adapter.Description.Contains("Wireless") || adapter.Description.Contains("Virtual", StringComparison.OrdinalIgnoreCase)) &&
                                               adapter.Name.Contains("DorleZa") &&
                                               adapter.OperationalStatus == OperationalStatus.Up)?.Name;

                // FirstOrDefault gives null when nothing matches and ?.Name keeps it null, which
                // these two checks turn into error messages.
                if (string.IsNullOrWhiteSpace(tapAdapterName))
                {
                    throw new Exception("Не найден активный TAP-адаптер!");
                }

                if (string.IsNullOrWhiteSpace(wifiHotspotName))
                {
                    throw new Exception("Не найдена активная точка доступа DorleZa!");
                }

                // Назначаем IP-адрес и маску подсети на виртуальный адаптер
                ProcessStartInfo setAddressInfo = new ProcessStartInfo
                {
                    FileName = "netsh",
                    Arguments = $"interface ip set address name=\"{wifiHotspotName}\" static 192.168.137.1 255.255.255.0",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using Process setAddress = Process.Start(setAddressInfo);
                // Waiting here makes sure the address is set before SharedAccess restarts.
                setAddress.WaitForExit();

                // Перезапускаем службу общего доступа к подключению к Интернету (ICS)
                ProcessStartInfo restartServiceInfo = new ProcessStartInfo
                {
                    FileName = "powershell",
                    Arguments = "-Command \"Restart-Service SharedAccess\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using Process restartService = Process.Start(restartServiceInfo);
                restartService.WaitForExit();
                // A non-zero exit code, for example when the service cannot be restarted, stops
                // the method before any sharing setting is changed.
                if (restartService.ExitCode != 0)
                    throw new Exception($"Не удалось перезапустить службу SharedAccess (код {restartService.ExitCode})!");

                // Включаем общий доступ: TAP-адаптер раздаёт подключение, точка доступа его получает
                var sharingManager = (INetSharingManager)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.HNetShare", true));
                foreach (INetConnection connection in sharingManager.EnumEveryConnection)
                {
                    // Connections are matched by exact display name; a connection that matches
                    // neither name is left unchanged.
                    string name = sharingManager.NetConnectionProps(connection).Name;
                    if (name == tapAdapterName)
                        sharingManager.INetSharingConfigurationForINetConnection(connection).EnableSharing(tagSHARINGCONNECTIONTYPE.ICSSHARINGTYPE_PUBLIC);
                    else if (name == wifiHotspotName)
                        sharingManager.INetSharingConfigurationForINetConnection(connection).EnableSharing(tagSHARINGCONNECTIONTYPE.ICSSHARINGTYPE_PRIVATE);
                }

                // Reached only after every connection has been visited without an exception.
                MessageBox.Show($"ICS успешно настроен: {tapAdapterName} → {wifiHotspotName}",
                                "DorleZa",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка ICS: {ex.Message}",
                                "DorleZa",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
