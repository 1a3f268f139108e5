/*
 * Loads or creates a per-device record holding a device id, kept as an AES-encrypted JSON string
 * in a file under local application data. InitAsync has to run before CommonData is read. It
 * decrypts the stored record and, when the record is missing or has no device id, builds a new one
 * and saves it. The device id comes from the first nonempty BIOS serial number found through WMI,
 * transformed character by character, or from a random GUID when no serial is available. If
 * loading fails, the error is logged and an in-memory record with a fresh id is used instead, and
 * that record is not saved.
 */
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Tray.Services.Interfaces;
using System.Text.Json;
using System.Management;

namespace AlriTra.Core.Services;

public class CommonDataService : ICommonDataService
{
    private readonly IFileService _fileService;
    private readonly ILoggerService _logger;
    private const string _filename = "c_data.enc";
    private readonly string _dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlriTra");
    /// <summary>
    /// The key is read from configuration when the instance is created and is used both to decrypt
    /// in GetAsync and to encrypt in SetAsync.
    /// </summary>
    private readonly string _key = ConfigurationManager.SessionSettings.Password;
    public CommonData CommonData { get; private set; }

    public CommonDataService(
        IFileService fileService,
        ILoggerService logger)
    {
        _fileService = fileService;
        _logger = logger;
    }

    public async Task InitAsync()
    {
        try
        {
            CommonData = await GetAsync();

            // No file, an empty file, or a record without DeviceId all lead to regeneration, which
            // replaces the stored record with one holding only a new DeviceId.
            if (CommonData == null || string.IsNullOrEmpty(CommonData?.DeviceId))
                await SetAsync();
        }
        catch(Exception ex)
        {
            _logger.LogException(ex);

            // If SetAsync was the step that threw, CommonData already holds its new id and is
            // kept, so only a failed load reaches the fallback here.
            if (CommonData == null || string.IsNullOrEmpty(CommonData.DeviceId))
                CommonData = new CommonData { DeviceId = GetDeviceId() };
        }
    }

    private async Task<CommonData?> GetAsync()
    {
        try
        {
            // The file holds a single encrypted string, which is decrypted to JSON and then
            // deserialized.
            var context = _fileService.Read<string>(_dir, _filename);

            if (!string.IsNullOrEmpty(context))
            {
                var result = await AesJsonEncryptor.DecryptJsonAsync(context, _key);
                return JsonSerializer.Deserialize<CommonData>(result);
            }

            return null;
        }
        catch (Exception exc)
        {
            throw _logger.LogAndReturnException(new Exception("Error when getting device information", exc));
        }
    }

    private async Task SetAsync()
    {
        try
        {
            CommonData = new CommonData { DeviceId = GetDeviceId() };
            var context = await AesJsonEncryptor.EncryptJsonAsync(CommonData, _key);

            _fileService.Save<string>(_dir, _filename, context);
        }
        catch (Exception exc)
        {
            // This exception is not logged here; InitAsync catches and logs it.
            throw new Exception("Error when storing device information", exc);
        }
    }

    /// <summary>
    /// The GUID fallback differs on every call, so a device without a readable serial keeps the
    /// same id only through the saved file.
    /// </summary>
    private static string GetDeviceId()
    {
        try
        {
            var motherBoardSerialNumber = GetSerialNumber();

            return string.IsNullOrEmpty(motherBoardSerialNumber)
                ? Guid.NewGuid().ToString()
                : motherBoardSerialNumber;
        }
        catch
        {
            return Guid.NewGuid().ToString();
        }
    }

    private static string GetSerialNumber()
    {
        string serialNumber = string.Empty;

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS");

            // The first object with a nonempty serial wins and the rest are ignored.
            foreach (ManagementObject obj in searcher.Get().Cast<ManagementObject>())
            {
                string sn = obj["SerialNumber"]?.ToString() ?? string.Empty;

                if (!string.IsNullOrEmpty(sn))
                {
                    serialNumber = sn;
                    break;
                }
            }

            // Each character is XORed with the same constant, so applying XorTransform twice
            // returns the input. An empty serial stays empty, which sends GetDeviceId to its GUID
            // fallback.
            return XorTransform(serialNumber);
        }
        catch
        {
            // Any WMI failure yields an empty string, which also leads to a GUID.
            return string.Empty;
        }
    }

    private static string XorTransform(string input)
    {
        char[] result = new char[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            result[i] = (char)(input[i] ^ 3);
        }

        return new string(result);
    }
}
